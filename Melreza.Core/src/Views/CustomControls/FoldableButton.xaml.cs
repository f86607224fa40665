/*
 * Implements a card that folds and unfolds its content area and can be toggled between a normal
 * and a grayed "deleted" look. Each constructor calls InitializeComponent and then Init, which
 * sets the ClassId on the card and its action icons and splits the title across the Prefix and
 * Suffix labels. Callers fill the card through the Add overloads and wire the action icons through
 * the AddEventHandler methods. DeployButton_Clicked animates FrameExtContainer's height between a
 * remembered full height and a collapsed height, and Fold and UnFold drive it through IsShrinked.
 * TapDelete_Tapped flips _isDeleted and raises Deleted when the card is grayed out.
 */
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Views.Control;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoldableButton : ContentView
    {
        /// <summary>
        /// Normal and grayed icon paths; TitleImage shows one or the other depending on _isDeleted,
        /// in both DeployButton_Clicked and TapDelete_Tapped.
        /// </summary>
        private string _cowIcon;
        private string _cowIconGray;
        private bool _isDeleted;
        /// <summary>
        /// When true, folding rotates TitleImage; when false, it swaps the icon and slides it
        /// sideways. Only the image-and-title constructor sets it true, and only when it is given
        /// an image.
        /// </summary>
        private bool _shouldAnim;
        private bool _isItAFemalle;

        public Guid ObjectId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The full unfolded height. DeployButton_Clicked records it from the frame's height on the
        /// first toggle, unless a caller has already set a value of 1 or more.
        /// </summary>
        public double HeightOfFrame { get; set; }

        /// <summary>
        /// Tracks the last requested direction, not the animation's progress; Fold and UnFold check
        /// it to decide whether a toggle is needed.
        /// </summary>
        public bool IsShrinked { get; private set; }

        public event EventHandler Clicked;

        public event EventHandler Deleted;

        public FoldableButton(MelrezaEntity melreza, bool showDelete = true)
        {
            InitializeComponent();

            Init(melreza.Id);
            ClassId = melreza.Id;
            Supprimer.ClassId = melreza.Id;

            _shouldAnim = false;
            UpdateBorderColor(Theme.Blue);

            Prefix.TextColor = Theme.Blue;
            Suffix.TextColor = Theme.Blue;

            Supprimer.IsVisible = showDelete;
            Supprimer.Source = "trashstrokered.png";
            SupprimerAddEventHandler(TapDelete_Tapped);

            // Only "MAL" selects the male icons; any other value, null included, gets the pink
            // border and the female icons.
            if (melreza.Sexe == "MAL")
            {
                _cowIcon = "cowmal.png";
                _cowIconGray = "cowmalgray.png";

                TitleImage.Source = _cowIcon;
            }
            else
            {
                _isItAFemalle = true;

                // UpdateBorderColor queues its work on the main thread, so this runs after the
                // blue update queued above, and pink is the color that remains.
                UpdateBorderColor(Theme.Pink);

                _cowIcon = "cowfem.png";
                _cowIconGray = "cowfemgray.png";

                TitleImage.Source = _cowIcon;
            }
        }

        /// <summary>
        /// This card uses the gray female icon in both states, and its trash icon stays hidden,
        /// since Init leaves Supprimer invisible.
        /// </summary>
        public FoldableButton(Animal melreza)
        {
            InitializeComponent();

            Init(melreza.REF_NBR);

            Supprimer.ClassId = melreza.REF_NBR;

            _shouldAnim = false;
            UpdateBorderColor(Theme.Blue);
            Prefix.TextColor = Theme.Blue;
            Suffix.TextColor = Theme.Blue;
            _cowIcon = "cowfemgray.png";
            _cowIconGray = "cowfemgray.png";
            TitleImage.Source = _cowIcon;
        }

        /// <summary>
        /// Unlike the entity constructor, this one does not attach TapDelete_Tapped to Supprimer
        /// and leaves the cow icon fields unset.
        /// </summary>
        public FoldableButton(string image, string tiltle, bool showDelete = true, Guid? objectId = null)
        {
            InitializeComponent();

            Supprimer.IsVisible = showDelete;
            Supprimer.Source = "trashstrokered.png";

            Init(tiltle, objectId, false);

            if (!string.IsNullOrWhiteSpace(image))
            {
                TitleImage.Source = image;

                _shouldAnim = true;
            }
        }

        private void Init(string title, Guid? objectId = null, bool showModifier = false)
        {
            string classId = title;

            // When a Guid is supplied, its string becomes the ClassId of the card and of all three
            // action icons; otherwise the title is used.
            if (objectId.HasValue)
            {
                classId = objectId.HasValue ? objectId.ToString() : null;
                ObjectId = objectId.Value;
                ClassId = classId;
            }
            else
            {
                ClassId = title;
            }

            Modifier.ClassId = classId;
            Nettoyer.ClassId = classId;
            Supprimer.ClassId = classId;
            Modifier.IsVisible = showModifier;
            Nettoyer.IsVisible = showModifier;

            Modifier.Source = "modifier.png";
            Nettoyer.Source = "desinfecter.png";

            // A blank title leaves Title and both labels untouched.
            if (!string.IsNullOrWhiteSpace(title))
            {
                Title = title;

                // Titles longer than 8 characters keep their last four in Suffix. For example,
                // "FR1234567890" (12 characters) gives Prefix "FR123456" and Suffix "7890". A
                // title of exactly 8 characters goes entirely into Prefix.
                if (title?.Length > 8)
                {
                    Prefix.Text = title.Substring(0, title.Length - 4);
                    Suffix.Text = title.Substring(title.Length - 4, 4);
                }
                else
                {
                    Prefix.Text = title;
                }
            }
        }

        internal void UpdateBorderColor(Color color)
        {
            // Marshals the changes to the UI thread, so the new colors show up after this method
            // returns rather than at once.
            Device.BeginInvokeOnMainThread(() =>
            {
                FrameContainer.BorderColor = color;
                FrameExtContainer.BackgroundColor = color;
                FrameExtContainer.BorderColor = color;
                FrameExtContainer.CornerRadius = 10;
            });
        }

        internal void SupprimerAddEventHandler(EventHandler action)
        {
            // Each call adds one more recognizer, so registering twice makes the handler run twice
            // per tap.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += action;
            Supprimer.GestureRecognizers.Add(tapGestureRecognizer);
        }

        internal void ModifierAddEventHandler(EventHandler action)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += action;
            Modifier.GestureRecognizers.Add(tapGestureRecognizer);
        }

        internal void DesinfecterAddEventHandler(EventHandler action)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += action;
            Nettoyer.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void DeployButton_Clicked(object sender, EventArgs e)
        {
            // Stops any fold still in progress, so a quick second tap starts its animation from
            // the current, partly animated height.
            FrameExtContainer.AbortAnimation("invis");

            if (HeightOfFrame < 1.0d)
            {
                HeightOfFrame = FrameExtContainer.Height;
            }

            // Folding is the default: it goes from the current height down to ControlStack's
            // height plus 10. If the frame is shorter than HeightOfFrame, the branch below
            // reverses the direction and animates back up to HeightOfFrame.
            double begin = FrameExtContainer.Height;
            double end = GetEndingHeight();
            double rotation = 180;
            double goTo = -40.0;

            IsShrinked = true;

            if (FrameExtContainer.Height < HeightOfFrame)
            {
                rotation = -360;
                goTo = 0.0;
                end = HeightOfFrame;

                IsShrinked = false;
            }

            Action<double> animation = input => FrameExtContainer.HeightRequest = input;

            uint rate = 16;
            uint length = 1000;
            Easing easing = Easing.CubicInOut;            

            // The icon animation is started without being awaited, so it runs alongside the height
            // animation. The slide lasts 500 ms longer than the 1000 ms fold.
            if (_shouldAnim)
            {
                Task.Run(() =>
                {
                    return TitleImage.RotateTo(rotation, 1000, Easing.CubicInOut);
                });
            }
            else
            {
                // Re-applies the normal or grayed icon, so the image matches the current deleted
                // state.
                TitleImage.Source = DetermineNextImage();

                Task.Run(() =>
                {
                    TitleImage.TranslateTo(goTo, 0.0, length + 500, Easing.CubicInOut);
                });
            }

            // Steps HeightRequest from begin to end about every 16 ms over 1000 ms. The name
            // "invis" must match the AbortAnimation call above.
            FrameExtContainer.Animate("invis", animation, begin, end, rate, length, easing);
        }

        public void FoldUnfoldIt()
        {
            DeployButton_Clicked(null, null);
        }

        public void Fold()
        {
            // A new card starts with IsShrinked false, so calling Fold on it folds it at once.
            if (!IsShrinked)
            {
                FoldUnfoldIt();
            }
        }

        public void UnFold()
        {
            if (IsShrinked)
            {
                FoldUnfoldIt();
            }
        }

        private string DetermineNextImage()
        {
            if (_isDeleted)
            {
                return _cowIconGray;
            }
            else
            {
                return _cowIcon;
            }
        }

        private double GetEndingHeight()
        {
            // The 10 extra units keep the header row visible when the card is collapsed.
            return ControlStack.Height + 10;
        }

        #region Add

        /// <summary>
        /// Replaces whatever is already in Option, rather than adding to it. TapDelete_Tapped later
        /// finds the tag there to recolor it.
        /// </summary>
        internal void Add(PriceTag priceTag)
        {
            Option.Content = priceTag;
        }

        internal void Add(ContentButtonPage button)
        {
            MainContainer.Children.Add(button);
        }

        internal void Add(DefaultButton button)
        {
            MainContainer.Children.Add(button);
        }

        internal void Add(Entry entry)
        {
            MainContainer.Children.Add(entry);
        }

        internal void Add(View view)
        {
            MainContainer.Children.Add(view);
        }

        internal void Add(List<View> viewList, string customClassId = null)
        {
            // Every view in the list receives the same ClassId: customClassId when it is not
            // blank, otherwise the ObjectId string.
            string currentClassId = !string.IsNullOrWhiteSpace(customClassId) ? customClassId : ObjectId.ToString();

            foreach (View item in viewList)
            {
                item.ClassId = currentClassId;
                MainContainer.Children.Add(item);
            }
        }

        #endregion Add

        internal void AddTitle(string label)
        {
            titleLabel.TextColor = Theme.Blue;
            titleLabel.Text = label;
            titleLabel.IsVisible = true;
        }

        private void TapDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A card that is already deleted is restored here. Deleted is raised only when the
                // card is grayed out, not when it is restored.
                if (_isDeleted)
                {
                    if (_isItAFemalle)
                    {
                        UpdateBorderColor(Theme.Pink);
                    }
                    else
                    {
                        UpdateBorderColor(Theme.Blue);
                    }

                    TitleImage.Source = _cowIcon;

                    if (Option.Content != null && Option.Content is PriceTag)
                    {
                        ((PriceTag)Option.Content).RedItOut();
                    }

                    Supprimer.Source = "trashstrokered.png";

                    Prefix.TextColor = _isItAFemalle ? Theme.Pink : Theme.Blue;
                    Suffix.TextColor = _isItAFemalle ? Theme.Pink : Theme.Blue;
                }
                else
                {
                    UpdateBorderColor(Color.Gray);

                    TitleImage.Source = _cowIconGray;

                    if (Option.Content != null && Option.Content is PriceTag)
                    {
                        ((PriceTag)Option.Content).GrayItOut();
                    }

                    Supprimer.Source = "trashstrokegray.png";

                    Prefix.TextColor = Color.Gray;
                    Suffix.TextColor = Color.Gray;

                    // Subscribers receive the card's ClassId as the sender, not the control
                    // itself.
                    Deleted?.Invoke(ClassId, e);
                }

                // The flag flips only after all the visual updates have succeeded. If one of them
                // throws, the exception is swallowed and the state stays as it was.
                _isDeleted = !_isDeleted;
            }
            catch (Exception)
            {
            }
        }

        private void TapThisMelreza_Tapped(object sender, EventArgs e)
        {
            // Passes the original sender and arguments on to Clicked subscribers unchanged.
            Clicked?.Invoke(sender, e);
        }
    }
}
