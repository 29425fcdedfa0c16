/// <summary>
/// Flies the inherited parabola toward TargetLocation until elapsed time reaches distance divided
/// by Speed, then calls Explode.
/// </summary>
public class SeekerMissile : Missile
{
	private float TotalTimeToReachTargetEntity
	{
		get
		{
			return 1f / Speed * TotalDistanceToTargetLocation;
		}
	}

	protected override void UpdateProjectile()
	{
		float num = LifetimeWatch.TimePassedSinceStart / TotalTimeToReachTargetEntity;
		if (num < 1f)
		{
			FollowParabel(TravelVectorToLocation);
		}
		else
		{
			Explode();
		}
	}
}
