/*
 * Signal that carries the clicked PaintingCategory to the category tabs and to the item popup.
 */
using strange.extensions.signal.impl;
using TabTale.Zenmenia;

public class PaintingCategoryClickSigin : Signal<PaintingCategory>
{
}
