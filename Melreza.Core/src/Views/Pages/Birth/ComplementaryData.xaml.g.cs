namespace Melreza.Core.Views.Pages.Birth
{
	using System;
	using System.Reflection;
	using SyneRex;
	using global::Melreza.Core;
	using global::Melreza.Core.Views.CustomControls;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Xamarin.Forms.Internals;
	
	
	public partial class ComplementaryData : global::Xamarin.Forms.ContentPage
	{
		private Grid SortieStackPanel, GridImage;
		private Image logoVelvalin, logoAwe, logoSyrefen, logoLanreto, logoFwa, logoSpigva, RadioYes, RadioSelectedYes, RadioNo, RadioSelectedNo;
		private ScrollView DaScroll;
		private StackLayout Container, InscriptionHBStackPNL, notNormalStackPNL, BiotequeStackPNL, ColostrumStack;
		private Frame ExtFrame, IntFrame;
		private Label InscriptionHBLB, InscriptionHBYesLabel, InscriptionHBNoLabel, colostrumLabel;
		private DefaultButton NomDuVeau, TypeDeVelage, NombreDeVelage, Race, Poids, TypePoids, Format, Ossature, AgeDisparition, CauseDisparition,
			Vitalite, Presentation, AptitudeABoire, Conformation, PerimThoracique, VeauAuPis, Defauts, Origine, TauxIgG, Conservation, Delai, Quantite,
			Commentaire, Scroll, Suivant;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled)
			{
				var resourceLoader = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery
				{
					AssemblyName = typeof(global::Melreza.Core.Views.Pages.Birth.ComplementaryData).GetTypeInfo().Assembly.GetName(),
					ResourcePath = "Views/Pages/Birth/ComplementaryData.xaml",
					Instance = this,
				}
				;
				if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(resourceLoader))
				{
					__InitComponentRuntime();
					return;
				}
			}
			if (Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null)
			{
				__InitComponentRuntime();
				return;
			}

			SortieStackPanel = new Grid { Padding = new Thickness(10), RowSpacing = 0 };
			SortieStackPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90) });
			SortieStackPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			SortieStackPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

			var headerStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(headerStack, 0);
			GridImage = new Grid { Padding = new Thickness(5) };
			logoVelvalin = CreateLogo("logo_velvalin.png");
			logoAwe = CreateLogo("logo_awe.png");
			logoSyrefen = CreateLogo("logo_brimedex.png");
			logoLanreto = CreateLogo("logo_lanreto.png");
			logoFwa = CreateLogo("logo_cgta.png");
			logoSpigva = CreateLogo("logo_spigva.png");
			GridImage.Children.Add(logoVelvalin);
			GridImage.Children.Add(logoAwe);
			GridImage.Children.Add(logoSyrefen);
			GridImage.Children.Add(logoLanreto);
			GridImage.Children.Add(logoFwa);
			GridImage.Children.Add(logoSpigva);
			headerStack.Children.Add(GridImage);
			SortieStackPanel.Children.Add(headerStack);

			var bodyStack = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };
			Grid.SetRow(bodyStack, 1);
			DaScroll = new ScrollView();
			DaScroll.Scrolled += DaScroll_Scrolled;
			Container = new StackLayout();

			ExtFrame = new Frame
			{
				CornerRadius = 10,
				IsVisible = false,
				Padding = new Thickness(1),
				OutlineColor = Color.Black,
				BackgroundColor = Color.Black,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			IntFrame = new Frame
			{
				CornerRadius = 8,
				Padding = new Thickness(0),
				OutlineColor = Color.Black,
				BackgroundColor = Color.White,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			var inscriptionStack = new StackLayout
			{
				Padding = new Thickness(5),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			InscriptionHBLB = new Label
			{
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalOptions = LayoutOptions.Center
			};
			inscriptionStack.Children.Add(InscriptionHBLB);

			InscriptionHBStackPNL = new StackLayout
			{
				Padding = new Thickness(5),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var yesGrid = new Grid
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			var yesTap = new TapGestureRecognizer();
			yesTap.Tapped += SelectUnselectYes_Tapped;
			yesGrid.GestureRecognizers.Add(yesTap);
			RadioYes = CreateRadioImage("radiounselected.png");
			RadioSelectedYes = CreateRadioImage("radioradio.png");
			RadioSelectedYes.Scale = 0;
			yesGrid.Children.Add(RadioYes);
			yesGrid.Children.Add(RadioSelectedYes);
			InscriptionHBStackPNL.Children.Add(yesGrid);

			InscriptionHBYesLabel = CreateAnswerLabel();
			InscriptionHBStackPNL.Children.Add(InscriptionHBYesLabel);

			var noGrid = new Grid
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.End
			};
			var noTap = new TapGestureRecognizer();
			noTap.Tapped += SelectUnselectNo_Tapped;
			noGrid.GestureRecognizers.Add(noTap);
			RadioNo = CreateRadioImage("radiounselected.png");
			RadioSelectedNo = CreateRadioImage("radioradio.png");
			RadioSelectedNo.Scale = 0;
			noGrid.Children.Add(RadioNo);
			noGrid.Children.Add(RadioSelectedNo);
			InscriptionHBStackPNL.Children.Add(noGrid);

			InscriptionHBNoLabel = CreateAnswerLabel();
			InscriptionHBStackPNL.Children.Add(InscriptionHBNoLabel);

			inscriptionStack.Children.Add(InscriptionHBStackPNL);
			IntFrame.Content = inscriptionStack;
			ExtFrame.Content = IntFrame;
			Container.Children.Add(ExtFrame);

			NomDuVeau = CreateFieldButton(NomDuVeau_Clicked, true);
			Container.Children.Add(NomDuVeau);
			TypeDeVelage = CreateFieldButton(TypeDeVelage_Clicked, false);
			Container.Children.Add(TypeDeVelage);
			NombreDeVelage = CreateFieldButton(NombreDeVelage_Clicked, true);
			Container.Children.Add(NombreDeVelage);
			Race = CreateFieldButton(Race_Clicked, true);
			Container.Children.Add(Race);
			Poids = CreateFieldButton(Poids_Clicked, false);
			Container.Children.Add(Poids);
			TypePoids = CreateFieldButton(TypePoids_Clicked, false);
			Container.Children.Add(TypePoids);
			Format = CreateFieldButton(Format_Clicked, false);
			Container.Children.Add(Format);
			Ossature = CreateFieldButton(Ossature_Clicked, false);
			Container.Children.Add(Ossature);

			notNormalStackPNL = new StackLayout
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};
			AgeDisparition = CreateFieldButton(AgeDisparition_Clicked, true);
			notNormalStackPNL.Children.Add(AgeDisparition);
			CauseDisparition = CreateFieldButton(CauseDisparition_Clicked, true);
			notNormalStackPNL.Children.Add(CauseDisparition);
			Container.Children.Add(notNormalStackPNL);

			BiotequeStackPNL = new StackLayout
			{
				IsVisible = false,
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Vitalite = CreateFieldButton(Vitalite_Clicked, true);
			BiotequeStackPNL.Children.Add(Vitalite);
			Presentation = CreateFieldButton(Presentation_Clicked, true);
			BiotequeStackPNL.Children.Add(Presentation);
			AptitudeABoire = CreateFieldButton(AptitudeABoire_Clicked, true);
			BiotequeStackPNL.Children.Add(AptitudeABoire);
			Conformation = CreateFieldButton(Conformation_Clicked, true);
			BiotequeStackPNL.Children.Add(Conformation);
			PerimThoracique = CreateFieldButton(PerimThoracique_Clicked, true);
			BiotequeStackPNL.Children.Add(PerimThoracique);
			VeauAuPis = CreateFieldButton(VeauAuPis_Clicked, true);
			BiotequeStackPNL.Children.Add(VeauAuPis);
			Defauts = CreateFieldButton(Defauts_Clicked, true);
			BiotequeStackPNL.Children.Add(Defauts);
			Container.Children.Add(BiotequeStackPNL);

			ColostrumStack = new StackLayout
			{
				IsVisible = false,
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			ColostrumStack.Children.Add(CreateSeparator());
			colostrumLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Colostrum"
			};
			ColostrumStack.Children.Add(colostrumLabel);
			ColostrumStack.Children.Add(CreateSeparator());
			Origine = CreateFieldButton(Origine_Clicked, true);
			ColostrumStack.Children.Add(Origine);
			TauxIgG = CreateFieldButton(TauxIgG_Clicked, true);
			ColostrumStack.Children.Add(TauxIgG);
			Conservation = CreateFieldButton(Conservation_Clicked, true);
			ColostrumStack.Children.Add(Conservation);
			Delai = CreateFieldButton(Delai_Clicked, true);
			ColostrumStack.Children.Add(Delai);
			Quantite = CreateFieldButton(Quantite_Clicked, true);
			ColostrumStack.Children.Add(Quantite);
			Commentaire = CreateFieldButton(Commentaire_Clicked, true);
			ColostrumStack.Children.Add(Commentaire);
			Container.Children.Add(ColostrumStack);

			DaScroll.Content = Container;
			bodyStack.Children.Add(DaScroll);
			SortieStackPanel.Children.Add(bodyStack);

			var footerStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				Padding = new Thickness(0),
				Spacing = 2
			};
			Grid.SetRow(footerStack, 2);

			Scroll = new DefaultButton
			{
				Margin = new Thickness(0),
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				Text = "▼",
				BackgroundColor = Color.Transparent,
				BorderWidth = 1
			};
			Scroll.Clicked += Scroll_Clicked;
			Scroll.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
			Scroll.SetDynamicResource(Button.TextColorProperty, "PageBackgroundColor");
			footerStack.Children.Add(Scroll);

			Suivant = new DefaultButton
			{
				Margin = new Thickness(0),
				Opacity = 0,
				IsVisible = false,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				BorderWidth = 1,
				TextColor = Color.White
			};
			Suivant.Clicked += Suivant_Clicked;
			Suivant.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
			Suivant.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
			footerStack.Children.Add(Suivant);

			SortieStackPanel.Children.Add(footerStack);

			Content = SortieStackPanel;
		}

		private static Image CreateLogo(string source)
		{
			return new Image
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = false,
				Aspect = Aspect.AspectFit,
				Source = source
			};
		}

		private static Image CreateRadioImage(string source)
		{
			return new Image
			{
				HeightRequest = 40,
				WidthRequest = 40,
				Source = source
			};
		}

		private static Label CreateAnswerLabel()
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};
			label.SetDynamicResource(Label.TextColorProperty, "PageBackgroundColor");
			return label;
		}

		private static BoxView CreateSeparator()
		{
			return new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = Color.Black,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
		}

		private static DefaultButton CreateFieldButton(EventHandler clicked, bool isVisible)
		{
			var button = new DefaultButton
			{
				IsVisible = isVisible,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				BackgroundColor = Color.White,
				BorderWidth = 1,
				BorderColor = Color.Black,
				TextColor = Color.Black
			};
			button.Clicked += clicked;
			return button;
		}
	}
}
