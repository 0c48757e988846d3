namespace ValreNex.Tactical.AdminTool
{
    /// <summary>
    /// Handles new status text of a control.
    /// </summary>
    public delegate void StatusBarUpdateHandler(object sender, StatusArgs e);

    /// <summary>
    /// Handles new progress of a control.
    /// </summary>
    public delegate void ProgressBarUpdateHandler(object sender, ProgressArgs e);

    /// <summary>
    /// Handles a message the user must see; the text is in <see cref="StatusArgs.Message"/>.
    /// </summary>
    public delegate void InfoMessageHandler(object sender, StatusArgs e);
}
