/*
 * The kind of change in a delta: add, delete or update.
 */
namespace Sytazo.Storage;

public enum DeltaAction
{
    Add = 0,
    Delete = 1,
    Update = 2,
}
