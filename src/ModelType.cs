/// <summary>
/// Declares no members; 0 is its only value.
/// </summary>
public enum ModelType
{
}
