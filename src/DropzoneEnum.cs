// The enum Dropzone (not the DropZone component); its file is named apart from DropZone.cs so the
// two do not collide on case-insensitive file systems.

/// <summary>
/// Which drop zone an AI spawn position belongs to.
/// </summary>
public enum Dropzone
{
    start
}
