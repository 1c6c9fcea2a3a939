/*
 * A strange signal whose listeners each get one string argument.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class PhotoAlbumSaveImageSignal : Signal<string>
    {
    }
}
