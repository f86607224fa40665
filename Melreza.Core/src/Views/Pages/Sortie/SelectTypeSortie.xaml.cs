/*
 * Page where the user picks an exit type and is sent on to the next step. The constructor loads
 * the lots not in quarantine and the current user synchronously, then decides once whether the
 * provenance step can be skipped. Each type button's ClassId is parsed into a NotificationType and
 * the chosen button is highlighted. Next_Clicked then opens either Sortie, with the operator's
 * herd and an empty list, or SelectProvenance.
 */
using static SyneRex.CoreShared.Common.Enum.Enumerator;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Sortie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTypeSortie : ContentPage
    {

        NotificationType _sortieType;
        bool _skipProvenance;

        List<LotEntity> _listLot;
        SyneRex.CoreShared.Models.UserEntity _user;

        List<MelrezaEntity> _melrezaList;
        IMelrezaManager _melrezaManager;

        bool _selectStar;

        public SelectTypeSortie()
        {
            InitializeComponent();
            InitVisual();
            NavigationPage.SetTitleIcon(this, "sortie_blanc.png");
            _sortieType = NotificationType.NONE;
            // Only the normal-exit button is styled as selected; the stored type stays NONE until
            // a button is tapped.
            MakeItAppearSelected(SortieNormale, ContainerTypeDeSortie);

            _listLot = Task.Run(async () => await AppContainer.Container.Resolve<ILotManager>().GetAllNotInQuarantine()).Result;
            _user = Task.Run(async () => await AppContainer.Container.Resolve<SyneRex.CoreShared.Managers.IUserManager>().GetUser("CurrentUser")).Result;
            _melrezaManager = Task.Run(() => AppContainer.Container.Resolve<IMelrezaManager>()).Result;
            // Must run after _listLot and _user are assigned, because
            // SkipSelectProvenanceOrNotAsync reads both.
            _skipProvenance = Task.Run(async () => await SkipSelectProvenanceOrNotAsync()).Result;
            _melrezaList = new List<MelrezaEntity>();
        }

        void InitVisual()
        {
            SortieNormale.Text = AppResources.LabelSortieNormale;
            SortieDeces.Text = AppResources.LabelSortieDeces;
            SortieAbattoir.Text = AppResources.LabelSortieAbattoir;
            SortieAbattoirParUnNegociant.Text = AppResources.LabelSortieNegociant + " " + AppResources.LabelVersAbattoir.ToLower();
        }

        async void TypeDeSortie_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Every child of the tapped button's parent is cast to Button and made
                // input-transparent, so other taps are ignored while this one is handled.
                foreach (Button but in ((Layout)((Button)sender).Parent).Children)
                    but.InputTransparent = true;
                Button goalButton = (Button)sender;
                // The button's ClassId must spell a NotificationType member; otherwise Enum.Parse
                // throws and the exception is posted.
                _sortieType = (NotificationType)Enum.Parse(typeof(NotificationType), goalButton.ClassId);
                MakeItAppearSelected(goalButton, ContainerTypeDeSortie);
                Next_Clicked();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                // Next_Clicked does not await PushAsync, so buttons are re-enabled as soon as the
                // push has started.
                foreach (Button but in ((Layout)((Button)sender).Parent).Children)
                    but.InputTransparent = false;
            }
        }

        void MakeItAppearSelected(Button buttonInQuestion, StackLayout container)
        {
            buttonInQuestion.BorderColor = Theme.Blue;
            buttonInQuestion.TextColor = Theme.Blue;
            buttonInQuestion.BorderWidth = 2;
            buttonInQuestion.FontAttributes = FontAttributes.Bold;
            // Restyling is matched on ClassId, so another button with the same ClassId as the
            // chosen one keeps its highlighted look.
            foreach (Button but in container.Children.Where(but => but.ClassId != buttonInQuestion.ClassId))
            {
                but.BorderColor = Color.Black;
                but.TextColor = Color.Black;
                but.BorderWidth = 1;
                but.FontAttributes = FontAttributes.None;
            }
        }

        private void Next_Clicked()
        {
            // With the type still NONE, nothing happens.
            if (this._sortieType != NotificationType.NONE)
            {
                if (_skipProvenance)
                {
                    List<TroupeauEntity> operateurTroupeaux = Task.Run(async () => await AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();
                    // The herds are queried again and the first one owned by the operator is used;
                    // skipping implies there was exactly one when the page was built.
                    Navigation.PushAsync(new Sortie(_melrezaList, operateurTroupeaux[0].Id, _sortieType));
                }
                else
                    Navigation.PushAsync(new SelectProvenance(this._sortieType));
            }
        }

        private async Task<bool> SkipSelectProvenanceOrNotAsync()
        {
            try
            {
                List<TroupeauEntity> operateurTroupeaux = Task.Run(async () => await AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();
                // True only for one operator herd and zero lots: 1 herd + 0 lots gives 1, so true;
                // 1 herd + 1 lot gives 2, so false; 0 herds + 1 lot fails Any(), so false; a null
                // _listLot gives false.
                return (_listLot != null && operateurTroupeaux.Any() && operateurTroupeaux.Count + _listLot.Count() == 1) ? true : false;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // Any failure, including a null _user, falls back to showing the provenance step.
                return false;
            }
        }
    }
}
