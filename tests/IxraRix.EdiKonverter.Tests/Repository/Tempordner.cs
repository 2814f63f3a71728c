namespace IxraRix.EdiKonverter.Tests.Repository;

/// <summary>Ein eigener Ordner je Test, danach wieder weg.</summary>
public abstract class Tempordner : IDisposable
{
    protected readonly string Ordner = Directory.CreateTempSubdirectory("IxraRixRepo-").FullName;

    protected string Pfad(string name) => Path.Combine(Ordner, name);

    public void Dispose() => Directory.Delete(Ordner, recursive: true);
}
