/*
 * Builds the debit screen in code and binds each label and button to the IDebit controller by
 * property-path strings, so a renamed controller property leaves its control blank instead of
 * failing to build. Each button takes its text, command and opacity from one command object, and
 * the bar buttons also follow its IsVisible. The controller shows a fresh page after a card read
 * or a closed dialog, so the page keeps nothing between showings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DebitPage : BasePage<IDebit>
	{
        /// <summary>
        /// Resource key looked up first in the page's resources, then in the application's; if
        /// neither has it, the opacity bindings get no converter.
        /// </summary>
        private const string CommandToOpacityConverterKey = "xCommandToOpacityConverter";

        /// <summary>
        /// Only a reference to the activity message row; its StyleId is set to this name unless the
        /// control already has one.
        /// </summary>
        private ActivityMessage xActivityMessage;

		public DebitPage()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Chains to the parameterless constructor so the XAML is loaded before BindingContext is
		/// set.
		/// </summary>
		public DebitPage(IDebit controller) : this()
		{
			// Setting BindingContext after InitializeComponent resolves every binding at once
			// against the controller.
			BindingContext = controller;
		}

        /// <summary>
        /// Builds the page in code with six grid rows: title, banner, info, keypad (star row, takes
        /// leftover height), activity message, action bar.
        /// </summary>
        private void InitializeComponent() {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.WhiteSmoke;

            var root = new Grid {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                RowSpacing = 0
            };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var titleBar = new TitleBar();
            Grid.SetRow(titleBar, 0);
            root.Children.Add(titleBar);

            var betaBanner = new BetaBanner();
            Grid.SetRow(betaBanner, 1);
            root.Children.Add(betaBanner);

            // Card number, credit and the amount being entered
            var infoPanel = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(5)
            };
            Grid.SetRow(infoPanel, 2);

            var infoStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };

            var cardNumberStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            cardNumberStack.Children.Add(CreateCaption("label_cardnr", LayoutOptions.StartAndExpand));
            var cardNumberLabel = new Label {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            cardNumberLabel.SetBinding(Label.TextProperty, new Binding("CurrentPaycard.Id.Number"));
            cardNumberStack.Children.Add(cardNumberLabel);
            infoStack.Children.Add(cardNumberStack);

            var creditStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            creditStack.Children.Add(CreateCaption("label_card_credit", LayoutOptions.StartAndExpand));
            var creditLabel = new Label {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            creditLabel.SetBinding(Label.TextProperty, new Binding("CurrentPaycard.Credit", stringFormat: "{0:0.00}"));
            creditStack.Children.Add(creditLabel);
            infoStack.Children.Add(creditStack);

            var amountStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            amountStack.Children.Add(CreateCaption("label_charge_amount", LayoutOptions.FillAndExpand));
            var amountLabel = new Label {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.LightGray,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            amountLabel.SetBinding(Label.TextProperty, new Binding("Input"));
            amountStack.Children.Add(amountLabel);
            infoStack.Children.Add(amountStack);

            infoPanel.Children.Add(infoStack);
            root.Children.Add(infoPanel);

            // Numeric keypad
            var keypad = new Grid {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(5),
                ColumnSpacing = 10,
                RowSpacing = 10
            };
            Grid.SetRow(keypad, 3);
            for (int i = 0; i < 4; i++) {
                keypad.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.25, GridUnitType.Star) });
            }
            for (int i = 0; i < 3; i++) {
                keypad.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            }
            keypad.Children.Add(CreateKeypadButton("Digit7UiCmd", 0, 0));
            keypad.Children.Add(CreateKeypadButton("Digit8UiCmd", 0, 1));
            keypad.Children.Add(CreateKeypadButton("Digit9UiCmd", 0, 2));
            keypad.Children.Add(CreateKeypadButton("Digit4UiCmd", 1, 0));
            keypad.Children.Add(CreateKeypadButton("Digit5UiCmd", 1, 1));
            keypad.Children.Add(CreateKeypadButton("Digit6UiCmd", 1, 2));
            keypad.Children.Add(CreateKeypadButton("Digit1UiCmd", 2, 0));
            keypad.Children.Add(CreateKeypadButton("Digit2UiCmd", 2, 1));
            keypad.Children.Add(CreateKeypadButton("Digit3UiCmd", 2, 2));
            var zeroButton = CreateKeypadButton("Digit0UiCmd", 3, 0);
            Grid.SetColumnSpan(zeroButton, 2);
            keypad.Children.Add(zeroButton);
            keypad.Children.Add(CreateKeypadButton("BsUiCmd", 3, 2));
            root.Children.Add(keypad);

            var activityMessage = new ActivityMessage();
            if (activityMessage.StyleId == null) {
                activityMessage.StyleId = "xActivityMessage";
            }
            xActivityMessage = activityMessage;
            Grid.SetRow(activityMessage, 4);
            root.Children.Add(activityMessage);

            // Bottom bar
            var actionBar = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.CadetBlue,
                Spacing = 0
            };
            Grid.SetRow(actionBar, 5);
            actionBar.Children.Add(CreateBarButton("Menu.png", "MenuUiCmd"));
            actionBar.Children.Add(CreateBarButton("Cancel.png", "ResetUiCmd"));
            actionBar.Children.Add(CreateBarButton("Checked.png", "OkUiCmd"));
            root.Children.Add(actionBar);

            // Side bar
            var sideBar = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.CadetBlue,
                Spacing = 0
            };
            Grid.SetRow(sideBar, 4);
            sideBar.Children.Add(CreateBarButton("shutdown.png", "ExitUiCmd"));
            sideBar.Children.Add(CreateBarButton("Document.png", "DebitHistoryUiCmd"));
            sideBar.Children.Add(CreateBarButton("info.png", "PaycardInfoUiCmd"));
            sideBar.Children.Add(CreateBarButton("handrechts.png", "GetAllUiCmd"));
            root.Children.Add(sideBar);

            Content = root;
        }

        private static Label CreateCaption(string textKey, LayoutOptions horizontalOptions) {
            return new Label {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = horizontalOptions,
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                Text = GetText(textKey)
            };
        }

        private static string GetText(string key) {
            // Looks up the caption text for the key through the TextResources markup extension,
            // called directly with no service provider.
            return new TextResources { Value = key }.ProvideValue(null);
        }

        /// <summary>
        /// Row and column place the button in the 4x3 keypad grid; the zero button gets its
        /// two-column span after this returns.
        /// </summary>
        private Button CreateKeypadButton(string command, int row, int column) {
            var button = new Button {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Lavender
            };
            Grid.SetRow(button, row);
            Grid.SetColumn(button, column);
            BindCommand(button, command);
            return button;
        }

        private Button CreateBarButton(string image, string command) {
            var button = new Button {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.Transparent,
                ImageSource = image
            };
            // Text, command and opacity are bound here for both button kinds, so only the
            // visibility binding differs.
            BindCommand(button, command);
            // Each bar button hides itself when the bound command's IsVisible turns false.
            button.SetBinding(VisualElement.IsVisibleProperty, new Binding(command + ".IsVisible"));
            return button;
        }

        private void BindCommand(Button button, string command) {
            // Opacity binds to the command object itself, so the converter receives the command,
            // not a property of it.
            button.SetBinding(VisualElement.OpacityProperty, new Binding(command, converter: FindConverter(CommandToOpacityConverterKey)));
            button.SetBinding(Button.TextProperty, new Binding(command + ".Text"));
            // The button runs whichever IUiCommand the controller exposes under this name.
            button.SetBinding(Button.CommandProperty, new Binding(command));
        }

        /// <summary>
        /// Returns null when the key is missing or the resource is not an IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key) {
            object value;
            // The page's resources come first, so a converter defined on the page wins over an
            // application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value as IValueConverter;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value as IValueConverter;
            }
            // With null the opacity binding is created without a converter.
            return null;
        }
	}
}
