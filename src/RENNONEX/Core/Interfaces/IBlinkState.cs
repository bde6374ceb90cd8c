/*
 * Describes a switchable state that exposes its current value and position.
 */
namespace RENNONEX.Core.Interfaces
{
    public interface IBlinkState
    {
        bool Enabled { get; set; }

        bool State { get; }

        float StatePosition { get; }
    }
}
