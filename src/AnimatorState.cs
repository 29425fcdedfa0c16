#region AnimatorState enum documentation
/// <summary>
///		AnimatorState defines various states the animator can be in.
/// </summary>
#endregion
public enum AnimatorState
{
		/// <summary>
		/// None comes first, so a default or zeroed state reads as None.
		/// </summary>
		None,
		Idle,
		Moving,
		Shooting,
		Dead,
		Hidden,
		Dash,
		Attack,
}
