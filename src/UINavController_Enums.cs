  // The skin used for UINavigationButtons
  public enum NavButtonSkin
  {
    /// <summary>
    /// Zero, so an unset skin field defaults to Arrow_Right.
    /// </summary>
    Arrow_Right = 0,
    Arrow_Left = 100,
    Arrow_Up = 200,
    Arrow_Down = 300,
    Checkmark = 1000,
    Home = 2000,
    Menu_Arrow_Left = 3000,
    empty = 4000
  }

// The state to set a UINavigationButton to
public enum NavButtonState
{
	/// <summary>
	/// Zero, so the default state is Visible.
	/// </summary>
	Visible = 0,
	Hidden = 100,
	Disabled = 200,
	Normal = Visible,
	Invisible = Hidden,
	Inactive = Hidden,
	Navigated_Inactive = Visible
}

// How often to update buttons automatically
public enum NavButtonUpdateMode
{
	Never = -1,
	/// <summary>
	/// Zero, so an unset mode means Always.
	/// </summary>
	Always = 0,
	OnVisible = 100,
	OnAnyStateChange = 200
}
