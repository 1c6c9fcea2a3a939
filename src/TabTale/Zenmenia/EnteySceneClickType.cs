namespace TabTale.Zenmenia
{
    /// <summary>
    /// How the player came into a scene, for the scene entry analytics.
    /// </summary>
    public enum EnteySceneClickType
    {
        From_Other,
        From_Thought_Bubble_Click,
        From_Invite_Click,
        From_Map_Click,
        From_Done_Click,
    }
}
