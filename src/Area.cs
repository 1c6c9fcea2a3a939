using System.Collections.Generic;

/// <summary>
/// The drawing area: the drawing contents of each character, by character index.
/// </summary>
public static class Area
{
    public static List<DrawingContents> charactersDrawingContents = new List<DrawingContents>();
}
