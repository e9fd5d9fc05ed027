/*
 * Generic message carrying newly approved parameters of any type T, set once in the constructor.
 */
namespace Sage.PL.FK.Api.Interfaces.Events
{
    /// <summary>
    /// Zatwierdzono nowe parametry
    /// </summary>
    public class ParametersChangedEvent<T>
    {
        public ParametersChangedEvent(T parameters)
        {
            this.Parameters = parameters;
        }

        public T Parameters { get; }
    }
}
