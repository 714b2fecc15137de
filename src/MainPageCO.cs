/*
 * Builds the main page in code as an AbsoluteLayout whose bindings all resolve against one
 * PatternsViewModel. The constructor stacks three layers in order: a splash screen, a background
 * and a colour swatch. Later children are drawn above earlier ones. The page only wires bindings
 * (BackgroundColor, SplashVisible, IP_Message, PatternVisible, PatternColor, PatternSize), so what
 * is shown changes when the view model raises property changes.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace TelmeRix
{
    public class MainPageCO : ContentPage
    {
        /// <summary>
        /// Public so MainActivity can call SetSplash and Dispose on the same instance the page
        /// binds to.
        /// </summary>
        public PatternsViewModel myVM = new PatternsViewModel();
        public MainPageCO()
        {
            var absLayout = new AbsoluteLayout();
            // Child views inherit this BindingContext, so each SetBinding path below refers to a
            // myVM property.
            absLayout.BindingContext = myVM;
            absLayout.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

            absLayout.Children.Add(GetSplashLayout());

            absLayout.Children.Add(GetBackground());

            absLayout.Children.Add(GetSwatch());

            Content = absLayout;

        }

        private AbsoluteLayout GetSplashLayout()
        {
            var absLt = new AbsoluteLayout();
            absLt.SetBinding(VisualElement.IsVisibleProperty, "SplashVisible");
            // With AbsoluteLayoutFlags.All, the rectangle (0, 0, 1, 1) is proportional and fills
            // the whole parent.
            AbsoluteLayout.SetLayoutBounds(absLt, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(absLt, AbsoluteLayoutFlags.All);
            absLt.BackgroundColor = new Color(0, 0, 0);

            var imageSplash = new Image();
            imageSplash.Source = ImageSource.FromFile("TelmeRixSplash.png");
            imageSplash.Aspect = Aspect.AspectFit;
            AbsoluteLayout.SetLayoutBounds(imageSplash, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(imageSplash, AbsoluteLayoutFlags.All);
            absLt.Children.Add(imageSplash);

            var labMessage = new Label();
            labMessage.SetBinding(Label.TextProperty, "IP_Message");
            labMessage.XAlign = TextAlignment.Start;
            labMessage.HorizontalOptions = LayoutOptions.Start;
            labMessage.BackgroundColor = new Color(0, 0, 0);
            labMessage.TextColor = new Color(1, 1, 1);
            // Proportional X places the left edge at 0.73 × (parent width − child width). On a
            // 1000-unit-wide parent, the 300-unit label starts at 0.73 × 700 = 511.
            AbsoluteLayout.SetLayoutBounds(labMessage, new Rectangle(0.73, 0.72, 0.3, 0.1));
            AbsoluteLayout.SetLayoutFlags(labMessage, AbsoluteLayoutFlags.All);
            absLt.Children.Add(labMessage);
            return absLt;
        }

        #region Views

        //Layouts

        private StackLayout GetImagePanel()
        {
            var panel = new StackLayout
            {
            };
            // The Grid row attached property only affects layout when the panel's parent is a
            // Grid.
            Grid.SetRow(panel, 1);

            var imageIcon = new Image();
            imageIcon.Source = ImageSource.FromFile("TelmeRixSplash.png");
            imageIcon.Aspect = Aspect.AspectFit;

            var panelIP = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            var labMessage = new Label();
            labMessage.SetBinding(Label.TextProperty, "IP_Message");
            labMessage.XAlign = TextAlignment.Center;
            labMessage.HorizontalOptions = LayoutOptions.Center;
            labMessage.BackgroundColor = new Color(0, 0, 0);
            labMessage.TextColor = new Color(1, 1, 1);
            panelIP.Children.Add(labMessage);

            panel.Children.Add(imageIcon);
            panel.Children.Add(panelIP);

            return panel;
        }

        AbsoluteLayout GetBackground()
        {
            var absLt = new AbsoluteLayout();
            // No layout flags are set, so these bounds are absolute units: a 1×1 box at the
            // origin.
            AbsoluteLayout.SetLayoutBounds(absLt, new Rectangle(0, 0, 1, 1));
            absLt.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            return absLt;
        }

        BoxView GetSwatch()
        {
            var swatch = new BoxView();
            AbsoluteLayout.SetLayoutFlags(swatch, AbsoluteLayoutFlags.All);
            swatch.SetBinding(VisualElement.IsVisibleProperty, "PatternVisible");
            swatch.SetBinding(BoxView.BackgroundColorProperty, "PatternColor");
            // PatternSize must supply a Rectangle. Because all flags are proportional, its values
            // are fractions of the parent's size and free space.
            swatch.SetBinding(AbsoluteLayout.LayoutBoundsProperty, "PatternSize");
            return swatch;
        }
        #endregion


    }
}
