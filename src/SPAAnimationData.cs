/*
 * Declares an empty GameData subclass that adds no members of its own.
 */
using TabTale.Zenmenia;

public class SPAAnimationData : GameData {
	
}
