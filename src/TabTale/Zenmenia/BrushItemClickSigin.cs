/*
 * A signal that carries one int, the index of the grid item that was clicked.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class BrushItemClickSigin : Signal<int>
    {
    }
}
