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
    /// <summary>Liefert die Seite zu einem Seitentyp.</summary>
    public interface INavigationViewPageProvider
    {
        object? GetPage(Type pageType);
    }
}

namespace Wpf.Ui.Controls
{
    /// <summary>Ein Menüeintrag: sein Inhalt steht im Menü, <see cref="TargetPageType"/> ist die Seite dahinter.</summary>
    public class NavigationViewItem : ListBoxItem
    {
        public Type? TargetPageType { get; set; }
    }

    /// <summary>Links das Menü, rechts die gewählte Seite.</summary>
    public class NavigationView : UserControl
    {
        private readonly ListBox _menue = new() { MinWidth = 180, Margin = new Thickness(0, 0, 8, 0), Background = null, BorderThickness = new Thickness(0) };
        private readonly NavigationViewContentPresenter _inhalt = new();
        private INavigationViewPageProvider? _seiten;
        private bool _waehlt;

        public NavigationView()
        {
            var raster = new Grid();
            raster.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            raster.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(_inhalt, 1);
            raster.Children.Add(_menue);
            raster.Children.Add(_inhalt);
            Content = raster;
            _menue.ItemsSource = MenuItems;
            _menue.SelectionChanged += (_, _) =>
            {
                if (!_waehlt && _menue.SelectedItem is NavigationViewItem { TargetPageType: { } typ })
                {
                    Navigate(typ);
                }
            };
        }

        /// <summary>Die Menüeinträge (<see cref="NavigationViewItem"/>).</summary>
        public IList MenuItems { get; } = new ObservableCollection<object>();

        public void SetPageProviderService(INavigationViewPageProvider pageProvider) => _seiten = pageProvider;

        /// <summary>Zeigt die Seite des Typs (vom Seitenanbieter, sonst neu angelegt) und markiert ihren
        /// Menüeintrag; <paramref name="dataContext"/> wird, wenn angegeben, ihr Datenkontext.</summary>
        public bool Navigate(Type pageType, object? dataContext = null)
        {
            var seite = _seiten is null ? Activator.CreateInstance(pageType) : _seiten.GetPage(pageType);
            if (seite is null)
            {
                return false;
            }
            if (dataContext is not null && seite is FrameworkElement element)
            {
                element.DataContext = dataContext;
            }
            // Der Rahmen gibt die Schriftfarbe nicht an die Seite weiter.
            if (seite is Page blatt && blatt.ReadLocalValue(Page.ForegroundProperty) == DependencyProperty.UnsetValue)
            {
                blatt.SetResourceReference(Page.ForegroundProperty, "TextFillColorPrimaryBrush");
            }
            _waehlt = true;
            _menue.SelectedItem = MenuItems.OfType<NavigationViewItem>().FirstOrDefault(e => e.TargetPageType == pageType);
            _waehlt = false;
            return _inhalt.Navigate(seite);
        }
    }

    /// <summary>Der Rahmen der Seiten; mit <see cref="IsDynamicScrollViewerEnabledProperty"/> rollt er
    /// die Seite selbst, ohne gibt er ihr nur die eigene Höhe.</summary>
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
            // Kein Zurück: die Seiten bleiben beim Seitenanbieter, das Journal wächst nicht.
            Navigated += (_, _) =>
            {
                while (CanGoBack)
                {
                    RemoveBackEntry();
                }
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
            {
                rollen.VerticalScrollBarVisibility = IsDynamicScrollViewerEnabled ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
            }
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
