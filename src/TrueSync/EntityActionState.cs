namespace TrueSync {
    #region EntityActionState enum documentation
	/// <summary>
	///		EntityActionState defines various states an entity can be in.
	/// </summary>
	#endregion

	public enum EntityActionState {
        /// <summary>
        /// Values are positional; inserting a member shifts every later value, with Idle staying 0.
        /// </summary>
        Idle,

        StartMoving,
        Moving,
        StopMoving,

        Deploying,
        Casting,
        Attacking,
        HeldByPlayer,

        Hide,
        Unhide,

        RecoveringAfterSwitch,
        Hidden,
        Dashing,
    }
}
