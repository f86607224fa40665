/*
 * Lists lots as buttons followed by an add button, and rebuilds that list when a pushed child page
 * reports that its parent needs a reload. Init fetches the lots, clears Container and adds one
 * button per lot, with the lot's Id stored in ClassId, then adds the add button last. A lot click
 * parses that Id, finds the entity and pushes a LotView. The add button pushes a LotModificator.
 * Both handlers subscribe to the child's PropertyChanged, and Lotview_PropertyChanged unsubscribes
 * and calls Init again once ParentNeedsToReload is true.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LotList : ContentPage
    {
        private ILotManager _lotManager;

        /// <summary>
        /// Starts empty, so a lookup made before the first load completes finds nothing.
        /// </summary>
        private List<LotEntity> _lotList;

        public LotList()
        {
            InitializeComponent();
            _lotList = new List<LotEntity>();
            _lotManager = AppContainer.Container.Resolve<ILotManager>();

            Init();
        }

        private async void Init()
        {
            // If fetching fails, Init returns before clearing, so whatever buttons were already
            // shown stay in place.
            try
            {
                _lotList = (await _lotManager.GetAll(false)).ToList();
            }
            catch (Exception)
            {
                return;
            }

            // Init runs again on every reload, and without this Clear each reload would append a
            // duplicate set of buttons.
            Container.Children.Clear();

            foreach (LotEntity lot in _lotList)
            {
                DefaultButton lotButton = new DefaultButton
                {
                    ClassId = lot.Id.ToString(),
                    Text = lot.Nom
                };
                lotButton.Clicked += Lot_Clicked;
                Container.Children.Add(lotButton);
            }

            DefaultButton addLotButton = new DefaultButton
            {
                Text = AppResources.LabelAjouterUnLot,
                Image = "plus.png",
                TextColor = Xamarin.Forms.Color.White,
            };
            // Using dynamic resources lets the background and border follow later changes to
            // PageBackgroundColor.
            addLotButton.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            addLotButton.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
            addLotButton.Clicked += AddLot_Clicked;
            Container.Children.Add(addLotButton);
        }

        private void AddLot_Clicked(object sender, EventArgs e)
        {
            LotModificator lotModPage = new LotModificator();
            lotModPage.PropertyChanged += Lotview_PropertyChanged;
            Navigation.PushAsync(lotModPage, true);
        }

        private void Lot_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A ClassId that does not parse throws here, and the empty catch below ignores the
                // click.
                Guid id = Guid.Parse(((Button)sender).ClassId);
                LotView lotPage = new LotView(_lotList.FirstOrDefault(l => l.Id == id));
                lotPage.PropertyChanged += Lotview_PropertyChanged;
                Navigation.PushAsync(lotPage);
            }
            catch (Exception)
            {
            }
        }

        private void Lotview_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Refresh page if the child page asks for a reload
            try
            {
                // This cast is tried first; a LotModificator sender makes it throw
                // InvalidCastException, and the branch below handles that case instead.
                LotView l = (LotView)sender;

                if (l.ParentNeedsToReload)
                {
                    // Unsubscribing before Init stops the same child page from triggering further
                    // reloads.
                    l.PropertyChanged -= Lotview_PropertyChanged;
                    Init();
                }
            }
            catch (InvalidCastException)
            {
                LotModificator l = (LotModificator)sender;

                if (l.ParentNeedsToReload)
                {
                    l.PropertyChanged -= Lotview_PropertyChanged;
                    Init();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
