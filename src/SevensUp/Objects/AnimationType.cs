namespace SevensUp.Objects {
	/// <summary>
	/// Animation type.
	/// </summary>
	public enum AnimationType {
		/// <summary>
		/// RunOnce is 0, the default for an unset field.
		/// </summary>
		RunOnce,
		Loop
	}
}
