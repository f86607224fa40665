/*
 * Shows one MelrezaEntity as a card with a folded and an unfolded form, each with a delete icon.
 * The entity constructor fills both titles from the entity Id, picks images by Sexe and wires the
 * taps. Tapping the folded title or picture swaps the two outer frames' visibility, and either
 * delete icon flips a marked state that greys or restores frames, text and images. _isDeleted and
 * _isFemale are shared between construction and that tap handler, while the Add overloads and
 * AddTitle fill MainContainer and the title label afterwards.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoldableActionButton : ContentView
    {
        /// <summary>
        /// Marked state read by TapDelete_Tapped; it starts false, so the first tap greys the card.
        /// </summary>
        bool _isDeleted;
        /// <summary>
        /// Picks cow or bull image names whenever the marked state changes; the parameterless
        /// constructor leaves it false, so bull images are used then.
        /// </summary>
        bool _isFemale;

        public FoldableActionButton()
        {
            InitializeComponent();
        }

        public string ObjectId { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// melreza may be null: ObjectId and the titles are then left unset and the images are not
        /// changed here, while showDelete still applies.
        /// </summary>
        public FoldableActionButton(MelrezaEntity melreza, bool showDelete = true)
        {
            InitializeComponent();
            this.Supprimer.ClassId = melreza?.Id;

            if (melreza != null)
            {
                ObjectId = melreza.Id;
                TitleFolded.Text = melreza.Id;

                ActionButtonUnFolded.Text = melreza.Id;
            }

            // Only the unfolded icon follows showDelete; SupprimerFolded keeps its visibility.
            this.Supprimer.IsVisible = showDelete;

            this.Supprimer.Source = "delete.png";
            this.SupprimerFolded.Source = "delete.png";

            // This overwrites the ClassId set from melreza?.Id with ObjectId. Both are the same
            // value whenever melreza is not null.
            this.Supprimer.ClassId = ObjectId;
            this.SupprimerFolded.ClassId = ObjectId;

            // One recognizer serves both icons, so folded and unfolded delete taps share one
            // marked state.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += TapDelete_Tapped;
            this.Supprimer.GestureRecognizers.Add(tap);
            this.SupprimerFolded.GestureRecognizers.Add(tap);


            TapGestureRecognizer tapImg = new TapGestureRecognizer();
            tapImg.Tapped += DeployButton_Clicked;
            this.TitleFolded.GestureRecognizers.Add(tapImg);
            this.MelrezaFolded.GestureRecognizers.Add(tapImg);

            // Every animal is shown as a cow unless Sexe is exactly "MAL"; any other value or a
            // null melreza keeps the cow pictures.
            _isFemale = true;
            if (melreza != null && melreza.Sexe == "MAL")
            {
                _isFemale = false;
                MelrezaFolded.Source = "bullr.png";
                ActionButtonUnFolded.Image = "bulll.png";
            }

            return;


        }

        /// <summary>
        /// The branch reads the state before it flips. A first tap turns frames and text gray,
        /// swaps in the _unselected pictures and deleted.png, then sets _isDeleted; a second tap
        /// restores Theme.Blue and the normal pictures. The flip is the last step in the try, so an
        /// exception in between leaves _isDeleted as it was.
        /// </summary>
        private void TapDelete_Tapped(object sender, EventArgs e)
        {
            try
            {

                if (_isDeleted)
                {
                    UpdateBorderColor(Theme.Blue);
                    if (_isFemale)
                    {
                        MelrezaFolded.Source = "cowr.png";
                        ActionButtonUnFolded.Image = "cowl.png";
                    }
                    else
                    {

                        MelrezaFolded.Source = "bullr.png";
                        ActionButtonUnFolded.Image = "bulll.png";
                    }
                    Supprimer.Source = "delete.png";
                    SupprimerFolded.Source = "delete.png";
                    TitleFolded.TextColor = Theme.Blue;
                    ActionButtonUnFolded.TextColor = Theme.Blue;
                }
                else
                {

                    UpdateBorderColor(Color.Gray);
                    if (_isFemale)
                    {

                        MelrezaFolded.Source = "cowr_unselected.png";
                        ActionButtonUnFolded.Image = "cowl_unselected.png";
                    }
                    else
                    {

                        MelrezaFolded.Source = "bullr_unselected.png";
                        ActionButtonUnFolded.Image = "bulll_unselected.png";
                    }


                    Supprimer.Source = "deleted.png";
                    SupprimerFolded.Source = "deleted.png";

                    TitleFolded.TextColor = Color.Gray;
                    ActionButtonUnFolded.TextColor = Color.Gray;
                }
                _isDeleted = !_isDeleted;
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Sets the outline of all four frames but fills only the two outer frames with the color.
        /// </summary>
        internal void UpdateBorderColor(Color color)
        {
            FrameContainer.OutlineColor = color;
            FrameExtContainer.OutlineColor = color;
            FrameContainerFolded.OutlineColor = color;
            FrameExtContainerFolded.OutlineColor = color;

            FrameExtContainer.BackgroundColor = color;
            FrameExtContainerFolded.BackgroundColor = color;
        }

        /// <summary>
        /// Adds a second recognizer beside the one from the constructor, so a tap on either icon
        /// runs both TapDelete_Tapped and action. Both icons carry ObjectId in ClassId.
        /// </summary>
        internal void SupprimerAddEventHandler(EventHandler action)
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += action;
            this.Supprimer.GestureRecognizers.Add(tap);
            this.SupprimerFolded.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Each call inverts both frames; if one starts visible and the other hidden, they swap.
        /// </summary>
        void DeployButton_Clicked(object sender, EventArgs e)
        {

            FrameExtContainerFolded.IsVisible = !FrameExtContainerFolded.IsVisible;
            FrameExtContainer.IsVisible = !FrameExtContainer.IsVisible;
        }

        /// <summary>
        /// Each overload appends to the end of MainContainer, so views appear in call order.
        /// </summary>
        internal void Add(ContentButtonPage button)
        {
            this.MainContainer.Children.Add(button);
        }

        internal void Add(DefaultButton button)
        {
            this.MainContainer.Children.Add(button);
        }

        internal void Add(Entry entry)
        {
            this.MainContainer.Children.Add(entry);
        }

        internal void Add(View view)
        {
            this.MainContainer.Children.Add(view);
        }

        internal void Add(List<View> viewList, string customClassId = null)
        {
            string className;

            // A null, empty or whitespace customClassId falls back to ObjectId; for example " "
            // tags every view with ObjectId, which is null after the parameterless constructor
            // unless set.
            if (string.IsNullOrWhiteSpace(customClassId))
            {
                className = this.ObjectId;
            }
            else
            {
                className = customClassId;
            }

            // A null viewList throws here; views are tagged and appended in list order.
            foreach (var view in viewList)
            {
                view.ClassId = className;
                this.MainContainer.Children.Add(view);
            }

        }


        /// <summary>
        /// Can be called again to replace the text; the label stays visible and Theme.Blue.
        /// </summary>
        internal void AddTitle(string label)
        {

            titleLabel.TextColor = Theme.Blue;
            titleLabel.Text = label;
            this.titleLabel.IsVisible = true;

        }

    }
}
