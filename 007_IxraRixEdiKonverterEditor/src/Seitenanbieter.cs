using Wpf.Ui.Abstractions;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Liefert Seiten auf Anforderung: Neuanlage nur beim ersten Aufruf, dann dieselbe Instanz.
/// </summary>
public sealed class Seitenanbieter : INavigationViewPageProvider
{
    private readonly Dictionary<Type, object> _seiten = [];

    public object GetPage(Type pageType)
    {
        if (!_seiten.TryGetValue(pageType, out var seite))
        {
            // Needs a public parameterless constructor. Each type is created once and cached for
            // later calls.
            seite = Activator.CreateInstance(pageType)!;
            _seiten[pageType] = seite;
        }

        return seite;
    }

    public T Hole<T>() where T : class => (T)GetPage(typeof(T));
}
