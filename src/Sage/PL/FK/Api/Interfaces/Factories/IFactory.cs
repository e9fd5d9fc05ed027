namespace Sage.PL.FK.Api.Interfaces.Factories
{
    /// <summary>
    /// Fabryka obiektów danego typu
    /// </summary>
    public interface IFactory<out T>
    {
        T Get();
    }
}
