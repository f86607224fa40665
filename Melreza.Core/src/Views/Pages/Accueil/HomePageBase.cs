/*
 * Builds the home screen: a header row with a progress bar, a pending-operations button and the
 * shared notification badge, above a two-column grid of menu tiles drawn over a faint background
 * image. The constructor resolves services from the Autofac container, loads the current user,
 * resets the badge service's icon dictionary, fills and lays it out through DrawIcon and
 * DefineIcons, and starts fetching a system message in the background. Each time the page appears,
 * it pushes pending notifications when online and then awaits or repeats the system message fetch.
 * Tile handlers open other pages behind a loading overlay and post exceptions to the exception
 * reporting service.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.Config;
using Melreza.Core.Localisation;
using Melreza.Core.Models.SystemMessage;
using Melreza.Core.Service.Interface;
using Melreza.Core.Themes;
using Melreza.Core.ViewModels;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.NotificationCenter.Control;
using Melreza.Core.Views.Pages.Accueil.Control;
using Icon = Melreza.Core.Views.Pages.Accueil.Control.Icon;
using Melreza.Core.Views.Pages.Birth;
using Melreza.Core.Views.Pages.Melreza;
using Melreza.Core.Views.Pages.Deal.Purchase;
using Melreza.Core.Views.Pages.Deal.Sale;
using Melreza.Core.Views.Pages.Favori;
using Melreza.Core.Views.Pages.NotificationCenter;
using Melreza.Core.Views.Pages.Operation.OperationCenter;
using Melreza.Core.Views.Pages.SaniCommande;
using Melreza.Core.Views.Pages.Scanner;
using Melreza.Core.Views.Pages.Sortie;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using IconBadgeIndex = SyneRex.CoreShared.Common.Enum.Enumerator.IconBadgeIndex;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.Views.Pages.Accueil
{
    /// <summary>
    /// DrawIcon, BuildIconButton and most tile handlers are protected, so derived pages can reuse
    /// the tile builder and the navigation handlers.
    /// </summary>
    public class HomePageBase : ContentPage
    {
        #region Accessors
        /// <summary>
        /// m contenu de la classe
        /// </summary>
        public Grid grid;
        public StackLayout LoadingInfoStack;

        private UserEntity _user;

        /// <summary>
        /// m contenu de la classe
        /// </summary>
        private TapGestureRecognizer _tapMeInfoLoading;
        #endregion

        #region Membres

        /// <summary>
        /// Resolved once in the constructor and used to load the user stored under the key
        /// CurrentUser.
        /// </summary>
        private readonly IUserManager _userManager;
        /// <summary>
        /// Loaded before DrawIcon runs, because every tile built by BuildIconButton receives this
        /// user.
        /// </summary>
        private UserEntity _me;

        /// <summary>
        /// Created once and placed in the header row by DrawIcon. ShowOrHideProgressBar changes
        /// only its opacity, so it keeps its place in the row when hidden.
        /// </summary>
        private IndeterminedProgress _progress;

        private List<View> _iconList;

        private NotificationIcon _notificationIcon;

        /// <summary>
        /// Lets only one notification popup open at a time. A tap clears it, and it is set again
        /// when that popup reports that it is closing.
        /// </summary>
        private bool _allowedToPushPopupAllNotification;

        /// <summary>
        /// The fetch started by the constructor. The first connected OnAppearing awaits it and sets
        /// it to null, so later appearances start a fresh fetch.
        /// </summary>
        private Task _systemMessageTask;

        /// <summary>
        /// Its IconDictionary is the source of the tiles that DrawIcon lays out.
        /// </summary>
        private readonly IBadgerService _badgerService;
        #endregion

        /// <summary>
        /// constructeur de la classe
        /// </summary>
        public HomePageBase()
        {
            // Resolved first, because ResetDictionnary and DrawIcon below both use it.
            _badgerService = AppContainer.Container.Resolve<IBadgerService>();
            Padding = new Thickness(5, 10, 5, 10);

            _userManager = AppContainer.Container.Resolve<IUserManager>();
            // Task.Run(...).Result makes the constructor wait until the user has been loaded, so
            // _me is set before any tile is built.
            _me = Task.Run(() => _userManager.GetUser("CurrentUser")).Result;

            _progress = new IndeterminedProgress();

            // Called before DrawIcon, so DefineIcons adds its entries to a freshly reset
            // dictionary and not next to entries left from an earlier build.
            _badgerService.ResetDictionnary();//on reset le dictionnnaire
            _allowedToPushPopupAllNotification = true;

            //on dessine les icons
            DrawIcon();
            // Started last, once the page content exists, and not awaited here. Any alert it
            // raises is sent to the main thread inside getSystemMessage.
            _systemMessageTask = Task.Run(async () => await getSystemMessage());

        }
        /// <summary>
        /// The theme is applied on every appearance before the background work starts. The base
        /// OnAppearing runs only after the whole background block has finished.
        /// </summary>
        protected async override void OnAppearing()
        {
            ThemeService.ApplyAffiliationTheme();

            await Task.Run(async () =>
            {
                // Captured before the pushes so the loading flag can be put back afterwards,
                // whatever the pushes or the message fetch set it to in between.
                var willKeepOnLoading = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
                // Both the device network check and the user manager's own connection check must
                // pass. When either fails, nothing is pushed, no message is fetched, and a pending
                // constructor fetch stays stored for a later appearance.
                if (CrossConnectivity.Current.IsConnected && await AppContainer.Container.Resolve<IUserManager>().IsConnected())
                {
                    // The four managers push at the same time. The system message is only fetched
                    // once all of them have completed, and an exception from any one of them is
                    // reported without ending this block.
                    try
                    {
                        await Task.WhenAll(
                            AppContainer.Container.Resolve<IMovementNotificationManager>().Push(),
                            AppContainer.Container.Resolve<IFoodChainNotificationManager>().Push(),
                            AppContainer.Container.Resolve<IRetagManager>().Push(),
                            AppContainer.Container.Resolve<IAnimalNotificationManager>().Push()
                        );
                    }
                    catch (Exception ex)
                    {
                        await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                    }

                    // Example: on the first connected appearance, the constructor's task is
                    // awaited and cleared. On the next appearance the field is null, so a new
                    // fetch runs.
                    if (_systemMessageTask != null)
                    {
                        await _systemMessageTask;
                        _systemMessageTask = null;
                    }
                    else
                    {
                        await getSystemMessage();
                    }
                }

                // Restores the flag captured at entry, so this page does not leave the shared
                // loading state changed.
                AppContainer.Container.Resolve<LoadingInfo>().IsLoading = willKeepOnLoading;
            });
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave the home page.
            return true;
        }

        public void ShowOrHideProgressBar(bool show)
        {
            // Sent to the main thread, so the method can be called from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _progress.Opacity = show ? 1 : 0;
            });
        }

        /// <summary>
        /// on dessine les icons
        /// </summary>
        protected void DrawIcon()
        {
            //on definit les icons
            DefineIcons();
            //on compte le nombre d'icon
            List<Icon> iconList = _badgerService.IconDictionary.Values.ToList();
            // Tiles are laid out two per row.
            int njColumn = 2;
            int max = iconList.Count;
            //on fait les grid
            grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            // One star-sized row for each pair of icons, rounded up. For example, 7 icons give
            // Math.Ceiling(3.5) = 4 rows, and the last row holds a single tile.
            for (int i = 0; i < (Math.Ceiling((double)iconList.Count / 2)); i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            for (int i = 0; i < njColumn; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            //on ajoute les icon dans les grid
            if (_badgerService.IconDictionary != null)
            {
                for (int i = 0; i < max; i++)
                {
                    // Icon i goes to column i % 2 and row i / 2. With 7 icons, index 6 lands at
                    // column 0, row 3. Rows fill left to right in the order the dictionary's
                    // Values were listed.
                    grid.Children.Add(iconList[i], i % njColumn, i / njColumn);
                }
            }

            //on ajoute l'event sur le badge de notification, sans garder celui d'une page précédente
            App.NotificationInfo.Icon.ClearGestureRecognizer();
            // NotificationImage_Tapped opens the notification popup. The same shared icon is then
            // placed in this page's header row further down.
            App.NotificationInfo.Icon.AddGestureRecognizer(NotificationImage_Tapped);

            //Barre des notifications
            var firstLine = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //on ajoute un stack layout pour mettre dans le scroll
            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //on centre le titre
            var lab = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, Text = "", TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = MelrezaConfiguration.AffiliationColor };
            //ajoute de la barre de progress
            firstLine.Children.Add(_progress);

            // Looks up the current user again, waits for the result, and shows the bar only when
            // that user's ShowProgressBar is true.
            ShowOrHideProgressBar(Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result.ShowProgressBar);


            //ajout d'un telechargement
            var ImageOperationWaiting = new ImageButton { HorizontalOptions = LayoutOptions.Start, Source = "operationWaiting.png", WidthRequest = 80 / 2, HeightRequest = 80 / 2 };
            // The button is 80 / 2 = 40 units square and opens the pending-operations page.
            ImageOperationWaiting.Clicked += operationWaiting_Clicked;
            firstLine.Children.Add(ImageOperationWaiting);

            //on ajoute le badge des icones
            firstLine.Children.Add(App.NotificationInfo.Icon);

            // The header row goes above the tile grid inside one stack, so both scroll together.
            stackLayout.Children.Add(firstLine);

            //on affiche les icones
            stackLayout.Children.Add(grid);

            //on ajoute le scroll
            var varticalOnly = new ScrollView { Content = stackLayout };


            var myGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            // The background image width is two thirds of the screen width, capped at 400. A width
            // of 360 gives 240; a width of 900 gives 600, which is held at 400.
            var size = (App.ScreenWidth / 3) * 2;
            // InputTransparent and an opacity of 0.1 make the image a faint backdrop that never
            // catches taps meant for the tiles.
            myGrid.Children.Add(new Image { InputTransparent = true, Source = "background.png", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.End, Opacity = 0.1, WidthRequest = size < 400 ? size : 400 }, 0, 0);
            // Added after the image into the same cell, so the scroll view is drawn on top of it.
            myGrid.Children.Add(varticalOnly, 0, 0);
            // Replaces the whole page content, so each DrawIcon call rebuilds the header and the
            // grid from scratch.
            Content = myGrid;

        }

        #region Button Events LoadingInfoStack
        private void operationWaiting_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited; the handler returns as soon as navigation has started.
            Navigation.PushAsync(new OperationWaitingCenter());
        }
        #endregion

        #region Click Event

        /// <summary>
        /// Define all icons
        /// </summary>
        private void DefineIcons()
        {
            //Declaration d'une naissance
            _badgerService.IconDictionary.Add(IconBadgeIndex.BIRTH, BuildIconButton(AppResources.MenuNaissances, "mothersonblack.png", ClickNaissance));

            // The purchase, sale, transport request and sanitary order tiles are added only when
            // the affiliation code equals VELVALIN_CODE. With that affiliation there are 9 tiles,
            // otherwise 5.
            bool pays = MelrezaConfiguration.Affiliation_CODE == MelrezaConfiguration.VELVALIN_CODE;
            //Achat
            if (pays)
                _badgerService.IconDictionary.Add(IconBadgeIndex.BUY_ANIMAL, BuildIconButton(AppResources.MenuAchat, "cartgray.png", DematAlertMenuNotReady));
            //Sortie d'un melreza
            _badgerService.IconDictionary.Add(IconBadgeIndex.EXIT, BuildIconButton(AppResources.MenuSortie, "sortie.png", ClickSortie));
            //Vente
            if (pays)
                _badgerService.IconDictionary.Add(IconBadgeIndex.SALES, BuildIconButton(AppResources.MenuVente, "ventegray.png", DematAlertMenuNotReady));
            //Liste des bovins
            _badgerService.IconDictionary.Add(IconBadgeIndex.CATTLE_LIST, BuildIconButton(AppResources.MenuBovins, "bovinlist.png", ClickListe));
            //Liste des opérations
            _badgerService.IconDictionary.Add(IconBadgeIndex.OPERATION, BuildIconButton(AppResources.MenuOperation, "operation.png", ClickListeOperations));
            //Demat transport
            if (pays)
                _badgerService.IconDictionary.Add(IconBadgeIndex.DEMAT_TRANSPORT, BuildIconButton(AppResources.MenuDemandeTransport, "demandetransportgray.png", DematAlertMenuNotReady));


            //Sanicommande
            if (pays)
                _badgerService.IconDictionary.Add(IconBadgeIndex.SANITARY_ORDER, BuildIconButton(AppResources.MenuSaniCommande, "cartboucle.png", ClickSaniCommande));
            //Scanner
            _badgerService.IconDictionary.Add(IconBadgeIndex.SCAN, BuildIconButton(AppResources.MenuScanner, "qr.png", ClickScan));
            //Favoris
            _badgerService.IconDictionary.Add(IconBadgeIndex.OPE_FAV, BuildIconButton(AppResources.MenuFavori, "starblack.png", ClickOperateurFavoris));

        }

        /// <summary>
        /// Ignores taps while a popup opened from here is still up. Each accepted tap creates a new
        /// All popup and subscribes to its property changes before pushing it.
        /// </summary>
        private void NotificationImage_Tapped(object sender, EventArgs e)
        {
            if (_allowedToPushPopupAllNotification)
            {
                _allowedToPushPopupAllNotification = false;
                var noti = new All();
                noti.PropertyChanged += AllNotification_PropertyChanged;

                Navigation.PushPopupAsync(noti);
            }
        }

        private void AllNotification_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var obj = (All)sender;
                // Only the change that reports the popup as closing matters. The handler then
                // unsubscribes, so the closed popup is no longer tracked, and re-enables the badge
                // tap. Other property changes pass through untouched.
                if (obj.IsPopupPopping)
                {
                    obj.PropertyChanged -= AllNotification_PropertyChanged;
                    _allowedToPushPopupAllNotification = true;
                }
            }
            catch (Exception ex)
            {
                // Not awaited, because this handler is synchronous.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Each tile receives the current user loaded in the constructor and raises its Touched
        /// event into the given handler.
        /// </summary>
        protected Icon BuildIconButton(string text, string icon, EventHandler action)
        {
            var buttonIcon = new Icon(_me) { Image = icon, Text = text };
            buttonIcon.Touched += action;
            return buttonIcon;
        }

        /// <summary>
        /// Uses ShowLoading and HideLoading instead of a disposable Loading scope. The inner
        /// Task.Run only schedules the push on the main thread, so the overlay hides as soon as
        /// navigation is queued, not once the page has appeared.
        /// </summary>
        private async void ClickSaniCommande(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                await Task.Run(() =>
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new global::Melreza.Core.Views.Pages.SaniCommande.SaniMenu(), true);
                    });

                });
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void ClickScan(object sender, EventArgs e)
        {
            try
            {
                // The scanner needs the network. When offline, the user gets an alert and no
                // camera is opened.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.AlertConsultWontWorkOffline);
                }
                else
                {
                    // The Loading scope shows a cancellable overlay with a clear mask and is
                    // disposed when the block ends. HideLoading in finally also covers the path
                    // through catch.
                    using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                    {
                        await Task.Run(async () =>
                        {
                            // Permission is checked off the main thread. If it is refused, the
                            // handler ends with nothing pushed.
                            if (await App.CheckCameraPermissions())
                            {
                                var lecteur = new global::Melreza.Core.Views.Control.QrLecteur(true);
                                // Subscribed before the popup is shown, so the change that signals
                                // completion cannot be missed.
                                lecteur.PropertyChanged += QrLecteur_PropertyChanged;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Navigation.PushPopupAsync(lecteur);
                                });
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void QrLecteur_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var lecteur = (global::Melreza.Core.Views.Control.QrLecteur)sender;
                // Changes that arrive before the reader reports IsDone are ignored. On completion
                // the handler detaches itself, so the same reader cannot trigger a second
                // navigation.
                if (lecteur.IsDone)
                {
                    lecteur.PropertyChanged -= QrLecteur_PropertyChanged;
                    // An empty scan result ends with no navigation; otherwise the scanned list
                    // opens in ScannerMenu.
                    if (lecteur.MelrezaList.Count > 0)
                    {
                        await Navigation.PushAsync(new ScannerMenu(lecteur.MelrezaList));
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void ClickOperateurFavoris(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the other tile handlers: a cancellable overlay while the push to
                // FavoriPage is scheduled on the main thread.
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(new FavoriPage());

                        });
                    });
                }
            }
            catch (Exception ex)
            {
            await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        protected async void ClickListe(object sender, EventArgs e)
        {
            try
            {
                // The overlay is disposed at the end of the using block, once the push has only
                // been queued, so the list page may still be loading after it disappears.
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(new MelrezaList(), true);
                        });

                    });
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens FavoriPage, the same page as ClickOperateurFavoris, using the ShowLoading and
        /// HideLoading pattern instead of a Loading scope.
        /// </summary>
        protected async void ClickDisinfection(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new FavoriPage(), true);
                    });

                });
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        protected async void ClickListeOperations(object sender, EventArgs e)
        {
            try
            {
                // Opens the operations page behind the same overlay pattern as ClickListe.
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(new OperationPage(), true);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        protected void ClickVoid()
        { }

        protected async void ClickChargement(object sender, EventArgs e)
        {
            // Shows a fixed notice in three languages, separated by carriage returns, and does not
            // navigate.
            await UserDialogs.Instance.AlertAsync("Bientôt disponible\rBinnenkort beschikbaar\rdemnächst zur Verfügung stehen");
        }

        protected async void ClickDechargement(object sender, EventArgs e)
        {
            await UserDialogs.Instance.AlertAsync("Bientôt disponible\rBinnenkort beschikbaar\rdemnächst zur Verfügung stehen");
        }

        protected async void ClickDemandeTransport(object sender, EventArgs e)
        {
            // Shows the localized not-ready notice and does not navigate.
            await UserDialogs.Instance.AlertAsync(AppResources.DematAlertMenuNotReady);
        }

        private async void ClickPurchase(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Navigates to the purchase Start page behind the same overlay pattern
                            // as the other tile handlers.
                            Navigation.PushAsync(new global::Melreza.Core.Views.Pages.Deal.Purchase.Start(), true);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        protected async void ClickSortie(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Opens the page for choosing the exit type; DefineIcons wires this
                            // handler to the exit tile.
                            Navigation.PushAsync(new SelectTypeSortie(), true);
                        });
                    });


                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        protected async void DematAlertMenuNotReady(object sender, EventArgs e)
        {
            // DefineIcons attaches this handler to the purchase, sale and transport request tiles,
            // so tapping them shows only this notice.
            await UserDialogs.Instance.AlertAsync(AppResources.DematAlertMenuNotReady);
        }

        protected async void ClickVente(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Navigates to the sale Start page behind the same overlay pattern.
                            Navigation.PushAsync(new global::Melreza.Core.Views.Pages.Deal.Sale.Start(), true);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }


        protected async void ClickNaissance(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                           // Opens the birth declaration page; DefineIcons wires this handler to
                           // the birth tile.
                           Navigation.PushAsync(new BirthDeclaration(), true);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when offline or when the manager returns null. The returned Task completes
        /// once the alert is queued on the main thread, not when the user answers, so awaiting it
        /// in OnAppearing does not wait for the dialog.
        /// </summary>
        private async Task getSystemMessage()
        {
            SystemMessageEntity systemMessage;
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    systemMessage = await AppContainer.Container.Resolve<ISystemMessageManager>().getSystemMessage();
                    if (systemMessage != null)
                    {
                        // Keeps its initial value when the user picks Fermer; only Approuver
                        // changes it to YES before the answer is posted.
                        string approuve = "";
                        if (systemMessage.needtoapprouve)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (await DisplayAlert(systemMessage.title, systemMessage.message, "Approuver", "Fermer"))
                                {

                                    approuve = "YES";
                                }

                                // Posted from the main-thread callback only after the dialog
                                // closes, so it runs outside the surrounding try.
                                await AppContainer.Container.Resolve<ISystemMessageManager>().postSystemMessage(systemMessage.id, approuve);

                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert(systemMessage.title, systemMessage.message, "Ok");

                                // Messages that need no approval are acknowledged with NOTNEEDED
                                // once the user taps Ok.
                                await AppContainer.Container.Resolve<ISystemMessageManager>().postSystemMessage(systemMessage.id, "NOTNEEDED");
                            });
                        }

                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Wobbles a tile only while the shared loading flag is set: four 50 ms turns between +10
        /// and -10 degrees, then back to 0 in 25 ms, 225 ms in all. When nothing is loading, it
        /// returns at once.
        /// </summary>
        private async Task AnimateClick(View icon)
        {
            if (AppContainer.Container.Resolve<LoadingInfo>().IsLoading)
            {
                await icon.RotateTo(10, 50);
                await icon.RotateTo(-10, 50);
                await icon.RotateTo(10, 50);
                await icon.RotateTo(-10, 50);
                await icon.RotateTo(0, 25);
            }
        }
    }
}
