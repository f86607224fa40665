/*
 * Shows a birth's complementary data as titled, read-only rows, each row made visible only when
 * its value is present. The constructor stores the birth type and data, builds the XAML, gets the
 * static-data manager from the Autofac container and waits for the coded-value lists. It then sets
 * the German flag, fills the common rows and shows either the normal-birth or the dead-birth
 * section. Coded values are turned into text by GetLocalizedTextFromKey, which reads both
 * _staticData and _isLanguageDe. Both must therefore be set before any Init method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Melreza.Core.Localisation;
using Melreza.Core.Models.ComplementaryStaticData;
using Xamarin.Forms.Internals;
using IStaticDataEntity = SyneRex.CoreShared.Models.IStaticDataEntity;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BirthComplementaryDataStack : ContentView
    {
        Enumerator.TypeNaissance _typeNaissance;
        ComplementaryDataEntity _donnees;
        /// <summary>
        /// Lists of coded values loaded once in the constructor. Every code lookup in the Init
        /// methods reads from them.
        /// </summary>
        ComplementaryStaticDataEntity _staticData;
        IComplementaryStaticDataManager _staticDataManager;
        bool _isLanguageDe;

        public BirthComplementaryDataStack(Enumerator.TypeNaissance typeNaissance, ComplementaryDataEntity donnees)
        {
            _typeNaissance = typeNaissance;
            _donnees = donnees;
            InitializeComponent();
            _staticDataManager = AppContainer.Container.Resolve<IComplementaryStaticDataManager>();
            // Blocks the constructor until the lists are loaded, because the Init calls below need
            // them at once. A failure in the load surfaces here, wrapped in an AggregateException
            // by Result.
            _staticData = Task.Run(() => _staticDataManager.GetFromUserLanguageCode()).Result;
            // Must run before the Init calls, because GetLocalizedTextFromKey picks the German or
            // French text from the flag set here.
            DefineLanguage();
            InitCommon();
            InitFromType();
        }

        private void InitFromType()
        {
            // A birth type not listed below leaves both birth sections hidden and shows only the
            // common rows.
            switch (_typeNaissance)
            {
                case Enumerator.TypeNaissance.Normal:
                    InitNormal();
                    break;
                // Both of these types share the dead-birth section.
                case Enumerator.TypeNaissance.Morte:
                case Enumerator.TypeNaissance.NonDefini:
                    InitDead();
                    break;
            }
        }

        private void DefineLanguage()
        {
            // The name is upper-cased so that "de" also matches. Any other language, not only
            // French, falls back to the French texts.
            string twoLetterISOLanguage = AppResources.Culture.TwoLetterISOLanguageName.ToUpper();

            _isLanguageDe = twoLetterISOLanguage == "DE";
        }

        /// <summary>
        /// CommonBox is made visible only when at least one of its three rows is shown. With none
        /// of them, the whole box stays hidden.
        /// </summary>
        public void InitCommon()
        {
            // The row appears only for a positive integer. For example "3" shows "3", while "0",
            // an empty value or "abc" hide the row. The label shows the original string, not the
            // parsed number.
            if (int.TryParse(_donnees.NombreDeVelage, out int nombreDeVelage) && nombreDeVelage > 0)
            {
                StackNombreVelage.IsVisible = true;
                LabelTitreNombreVelage.Text = AppResources.LabelNombreDeVelage;
                LabelValeurNombreVelage.Text = _donnees.NombreDeVelage.ToString();
                CommonBox.IsVisible = true;
            }

            if (!string.IsNullOrWhiteSpace(_donnees.Race))
            {
                StackRace.IsVisible = true;
                LabelTitreRace.Text = AppResources.LabelRace;
                LabelValeurRace.Text = GetLocalizedTextFromKey(_staticData.RaceList, _donnees.Race);
                CommonBox.IsVisible = true;
            }
            
            // Either the number or the name alone is enough to show the sire row.
            if (!string.IsNullOrWhiteSpace(_donnees.NumeroPere) ||
                !string.IsNullOrWhiteSpace(_donnees.NomPere))
            {
                StackPere.IsVisible = true;
                // The title is set only for these two origins. Any other origin leaves whatever
                // title the XAML gives the label.
                if (_donnees.OriginePere == Enumerator.MelrezaOriginPere.Artificielle)
                {
                    LabelTitrePere.Text = AppResources.LabelInsemination;
                }
                else if (_donnees.OriginePere == Enumerator.MelrezaOriginPere.Naturelle)
                {
                    LabelTitrePere.Text = AppResources.LabelSaillie;
                }
                // Name and number are joined with a space even when one is empty. For example, a
                // missing name and number 123 give " 123".
                LabelValeurPere.Text = _donnees.NomPere + " " + _donnees.NumeroPere;
                CommonBox.IsVisible = true;
            }
        }
        
        private void InitDead()
        {
            // The section is shown even when neither of its rows has a value.
            DeadBirthStack.IsVisible = true;

            if (!string.IsNullOrWhiteSpace(_donnees.AgeDisparition))
            {
                StackAgeDisparition.IsVisible = true;
                LabelTitreAgeDisparition.Text = AppResources.LabelAgeDeLaDisparition;
                LabelValeurAgeDisparition.Text = GetLocalizedTextFromKey(_staticData.AgeDisparitionList, _donnees.AgeDisparition);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.CauseDisparition))
            {
                StackCauseDisparition.IsVisible = true;
                LabelTitreCauseDisparition.Text = AppResources.LabelCauseDeLaDisparition;
                LabelValeurCauseDisparition.Text = GetLocalizedTextFromKey(_staticData.MortaliteList, _donnees.CauseDisparition);
            }
        }

        private void InitNormal()
        {
            NormalBirthStack.IsVisible = true;

            if (!string.IsNullOrWhiteSpace(_donnees.Nom))
            {
                StackNom.IsVisible = true;
                LabelTitreNom.Text = AppResources.LabelNom;
                LabelValeurNom.Text = _donnees.Nom;
            }

            if (!string.IsNullOrWhiteSpace(_donnees.TypeVelage))
            {
                StackTypeVelage.IsVisible = true;
                LabelTitreTypeVelage.Text = AppResources.LabelTypeDeVelage;
                LabelValeurTypeVelage.Text = GetLocalizedTextFromKey(_staticData.VelageList, _donnees.TypeVelage);
            }
            
            // Same rule as the calving count: only a positive integer shows the row, and the
            // original string is displayed.
            if (int.TryParse(_donnees.Poids, out int poids) && poids > 0)
            {
                StackPoids.IsVisible = true;
                LabelTitrePoids.Text = AppResources.LabelPoids;
                LabelValeurPoids.Text = _donnees.Poids.ToString();
            }

            if (!string.IsNullOrWhiteSpace(_donnees.Format))
            {
                StackFormat.IsVisible = true;
                LabelTitreFormat.Text = AppResources.LabelFormat;
                LabelValeurFormat.Text = GetLocalizedTextFromKey(_staticData.FormatLaitierList, _donnees.Format);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.Ossature))
            {
                StackOssature.IsVisible = true;
                LabelTitreOssature.Text = AppResources.LabelOssature;
                LabelValeurOssature.Text = GetLocalizedTextFromKey(_staticData.OssatureList, _donnees.Ossature);
            }
            
            // Unlike the other rows, this one is always shown, as Yes or No from the boolean.
            StackInscriptionHB.IsVisible = true;
            LabelTitreInscriptionHB.Text = AppResources.LabelVolonteDIncriptionHB;
            LabelValeurInscriptionHB.Text = _donnees.InscriptionHB ? AppResources.BoutonYes : AppResources.BoutonNo;

            if (!string.IsNullOrWhiteSpace(_donnees.Vitalite))
            {
                StackVitalite.IsVisible = true;
                LabelTitreVitalite.Text = AppResources.LabelVitalite;
                LabelValeurVitalite.Text = GetLocalizedTextFromKey(_staticData.VitaliteList, _donnees.Vitalite);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.Presentation))
            {
                StackPresentation.IsVisible = true;
                LabelTitrePresentation.Text = AppResources.LabelPresentation;
                LabelValeurPresentation.Text = GetLocalizedTextFromKey(_staticData.PresentationList, _donnees.Presentation);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.AptitudeABoire))
            {
                StackAptitudeABoire.IsVisible = true;
                LabelTitreAptitudeABoire.Text = AppResources.LabelAptitudeABoire;
                LabelValeurAptitudeABoire.Text = GetLocalizedTextFromKey(_staticData.AptitudeBoireList, _donnees.AptitudeABoire);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.Conformation))
            {
                StackConformation.IsVisible = true;
                LabelTitreConformation.Text = AppResources.LabelConformation;
                LabelValeurConformation.Text = GetLocalizedTextFromKey(_staticData.ConformationViandeList, _donnees.Conformation);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.VeauPis))
            {
                StackVeauAuPis.IsVisible = true;
                LabelTitreVeauAuPis.Text = AppResources.LabelVeauAuPis;
                LabelValeurVeauAuPis.Text = GetLocalizedTextFromKey(_staticData.VeauxPisList, _donnees.VeauPis);
            }

            if (!string.IsNullOrWhiteSpace(_donnees.Defaut))
            {
                StackDefaut.IsVisible = true;
                LabelTitreDefaut.Text = AppResources.LabelDefauts;
                // The value holds several codes separated by '|'. Each one gets its own
                // right-aligned label. For example "A|B" adds two labels, and a code missing from
                // the list is shown as its raw text.
                foreach (string key in _donnees.Defaut.Split('|').ToList())
                {
                    StackValeurDefaut.Children.Add(new Label()
                    {
                        HorizontalOptions =  LayoutOptions.EndAndExpand,
                        Text = GetLocalizedTextFromKey(_staticData.DefautList, key)
                    });
                }
            }
        }

        /// <summary>
        /// Looks up a coded value by Id and returns its German text when the app language is
        /// German, otherwise the French text. A key with no matching entry is returned as is.
        /// </summary>
        private string GetLocalizedTextFromKey<TEntity>(List<TEntity> list, string key) where TEntity : IStaticDataEntity, IHasPrimaryKey<string>
        {
            // Ids are compared with the ordinal, case-sensitive string ==, and the first match
            // wins if the list repeats an Id.
            var entity = list.FirstOrDefault(d => d.Id == key);

            if (entity == null)
            {
                // Returning the raw code keeps the row filled with something when the lists lack
                // the code.
                return key;
            }

            if (_isLanguageDe)
            {
                return entity.TextDe;
            }
            
            return entity.TextFr;
        }
    }
}
