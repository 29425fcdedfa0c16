/*
 * Removes its own object when the profile is already a social account, or after a Google login
 * reports error type None.
 */
using UnityEngine;

public class GoogleConnectHandler : MonoBehaviour
{
	private void Awake()
	{
		bool isSocialAccount = false;
		ProfileData profile = GlobalAppData.instance.playerProfile;
		if (profile.isSocialAccount)
		{
			isSocialAccount = true;
		}

		if (isSocialAccount)
		{
			DestroyObject(gameObject);
		}
	}

	public void OnGoogleConnectPressed()
	{
		GoogleLoginManager.GoogleLogin(true, false, error => {
			// A null error does not count; only a non-null result whose type is None removes the
			// object.
			if (error != null && error.errorType == Stratosphere.LoginErrorType.None)
				DestroyObject(gameObject);
		});
	}
}
