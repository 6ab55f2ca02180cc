/*
 * Priority type that IInitializable components report through InitPriority.
 */
namespace Garvifen.BusinessObjects.Enums
{
    public enum InitializePriority
    {
    }
}
