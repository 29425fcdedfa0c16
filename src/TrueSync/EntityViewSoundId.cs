namespace TrueSync {
    #region EntityViewSound enum documentation
	/// <summary>
	///		EntityViewSound defines the sound types of each entity
	/// </summary>
	#endregion
	public enum EntityViewSoundId {
        /// <summary>
        /// Move is zero, so a default sound id is Move.
        /// </summary>
        Move,
        Fly
    }
}
