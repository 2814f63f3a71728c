// Stand-in for WPF-UI's navigation (Wpf.Ui.Abstractions.INavigationViewPageProvider,
// Wpf.Ui.Controls.NavigationView, NavigationViewItem, NavigationViewContentPresenter): a menu of
// items beside a frame that shows the page an item or Navigate names, taken from the page provider.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Wpf.Ui.Abstractions;

namespace Wpf.Ui.Abstractions
{
    /// <summary>Gives the page for a page type.</summary>
    public interface INavigationViewPageProvider
    {
        object? GetPage(Type pageType);
    }
}

namespace Wpf.Ui.Controls
{
    /// <summary>A menu item: its content shows in the menu, <see cref="TargetPageType"/> is the page behind it.</summary>
    public class NavigationViewItem : ListBoxItem
    {
        public Type? TargetPageType { get; set; }
    }

    /// <summary>The menu on the left, the chosen page on the right.</summary>
    public class NavigationView : UserControl
    {
        private readonly ListBox _menue = new() { MinWidth = 180, Margin = new Thickness(0, 0, 8, 0), Background = null, BorderThickness = new Thickness(0) };
        private readonly NavigationViewContentPresenter _inhalt = new();
        private INavigationViewPageProvider? _seiten;
        private bool _waehlt;

        public NavigationView()
        {
            Grid.SetColumn(_inhalt, 1);
            Content = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition() },
                Children = { _menue, _inhalt },
            };
            _menue.ItemsSource = MenuItems;
            _menue.SelectionChanged += (_, _) =>
            {
                if (!_waehlt && _menue.SelectedItem is NavigationViewItem { TargetPageType: { } typ })
                    Navigate(typ);
            };
        }

        /// <summary>The menu items (<see cref="NavigationViewItem"/>).</summary>
        public IList MenuItems { get; } = new ObservableCollection<object>();

        public void SetPageProviderService(INavigationViewPageProvider pageProvider) => _seiten = pageProvider;

        /// <summary>Shows the page of the type (from the page provider, else newly made) and marks its menu
        /// item; <paramref name="dataContext"/>, if given, becomes its data context.</summary>
        public bool Navigate(Type pageType, object? dataContext = null)
        {
            if ((_seiten is null ? Activator.CreateInstance(pageType) : _seiten.GetPage(pageType)) is not { } seite)
                return false;
            if (dataContext is not null && seite is FrameworkElement element)
                element.DataContext = dataContext;
            // The frame does not pass the text colour on to its page.
            if (seite is Page blatt && blatt.ReadLocalValue(Page.ForegroundProperty) == DependencyProperty.UnsetValue)
                blatt.SetResourceReference(Page.ForegroundProperty, "TextFillColorPrimaryBrush");
            _waehlt = true;
            _menue.SelectedItem = MenuItems.OfType<NavigationViewItem>().FirstOrDefault(e => e.TargetPageType == pageType);
            _waehlt = false;
            return _inhalt.Navigate(seite);
        }
    }

    /// <summary>The pages' frame; with <see cref="IsDynamicScrollViewerEnabled"/> it scrolls the page
    /// itself, without it gives the page its own height.</summary>
    public class NavigationViewContentPresenter : Frame
    {
        public static readonly DependencyProperty IsDynamicScrollViewerEnabledProperty = DependencyProperty.Register(
            nameof(IsDynamicScrollViewerEnabled), typeof(bool), typeof(NavigationViewContentPresenter),
            new PropertyMetadata(true, (d, _) => ((NavigationViewContentPresenter)d).SetzeRollen()));

        private static readonly ControlTemplate Vorlage = BaueVorlage();

        public NavigationViewContentPresenter()
        {
            Template = Vorlage;
            NavigationUIVisibility = NavigationUIVisibility.Hidden;
            JournalOwnership = JournalOwnership.OwnsJournal;
            // No going back: the pages stay with the page provider, the journal does not grow.
            Navigated += (_, _) =>
            {
                while (CanGoBack)
                    RemoveBackEntry();
            };
        }

        public bool IsDynamicScrollViewerEnabled
        {
            get => (bool)GetValue(IsDynamicScrollViewerEnabledProperty);
            set => SetValue(IsDynamicScrollViewerEnabledProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetzeRollen();
        }

        private void SetzeRollen()
        {
            if (GetTemplateChild("Rollen") is ScrollViewer rollen)
                rollen.VerticalScrollBarVisibility = IsDynamicScrollViewerEnabled ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
        }

        private static ControlTemplate BaueVorlage()
        {
            var rollen = new FrameworkElementFactory(typeof(ScrollViewer), "Rollen");
            rollen.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            rollen.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter), "PART_FrameCP"));
            return new ControlTemplate(typeof(NavigationViewContentPresenter)) { VisualTree = rollen };
        }
    }
}
