/*
 * Start and stop lifecycle for components, with a priority and an initialized flag.
 */
using Garvifen.BusinessObjects.Enums;

namespace Interfaces
{
    public interface IInitializable
    {
        InitializePriority InitPriority { get; }
        bool IsInitialized { get; }
        bool Initialize();
        void Uninitialize();
    }
}
