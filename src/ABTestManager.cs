/*
 * Fetches A/B test group assignments from DeltaDNA engagements, one request per TestType, and
 * caches them in a static map that GetTestGroup reads, falling back to group A. Initialize is a
 * coroutine that fires all requests, waits up to one second, and invokes the callback once: either
 * when every response has arrived or at the timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ABTestManager
{
	public enum TestGroup
	{
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K
	}

	/// <summary>
	/// Begin and TutorialCharacter share value 0, so the loop covers three tests and End (3) is the
	/// expected response count.
	/// </summary>
	public enum TestType
	{
		Begin,
		TutorialCharacter = Begin,
		TutorialTowerHealth,
		TutorialMap,
		End
	}

	static bool isInitialized = false;

	static Dictionary<TestType, TestGroup> hashGroup = new Dictionary<TestType, TestGroup>();

	public static IEnumerator Initialize(Action<bool> callback)
	{
		if (isInitialized)
		{
			callback(true);
			yield return null;
			yield break;
		}

		float timeOut = 1.0f;
		bool bCalled = false;
		int count = 0;
		hashGroup.Clear();
		try
		{
			for (TestType i = TestType.Begin; i < TestType.End; ++i)
			{
				var abEngagement = new DeltaDNA.Engagement(i == TestType.TutorialCharacter ? "TutorialCharacter" : i.ToString())
				.AddParam("active", true);

				//For callback
				TestType curTest = i;
				DeltaDNA.DDNA.Instance.RequestEngagement(abEngagement, (Dictionary<string, object> response) =>
				{
					if (response != null)
					{
						var parameters = response.GetValueOrNull("parameters") as Dictionary<string, object>;
						if (parameters != null)
						{
							var abTestGroup = parameters.GetValueOrNull("abTestGroup") as String;
							if (string.IsNullOrEmpty(abTestGroup) == false)
							{
								try
								{
									// Case-sensitive parse; a name outside A–K throws, is logged,
									// and leaves that test unset.
									TestGroup selectedTestGroup = (TestGroup)Enum.Parse(typeof(TestGroup), abTestGroup);
									hashGroup.Add(curTest, selectedTestGroup);
								}
								catch (Exception ex)
								{
									Debug.LogException(ex);
								}
							}
						}
						Debug.Log("[SSLog] TestType :" + curTest.ToString() + Stratosphere.Json.Serialize(response));
					}
					count++;

					if( !bCalled && count == (int)TestType.End )
					{
						callback(true);
						bCalled = true;
						isInitialized = true;
					}
				});
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}		
		yield return new WaitForSeconds(timeOut);

		// Initialization is marked done even after a timeout, so later calls return true at once;
		// late responses still fill the map but cannot call back again.
		if(!bCalled)
		{
			callback(count == (int)TestType.End);
			bCalled = true;
			isInitialized = true;
			Debug.Log("[SSLog] ABTestManager got timeout");
		}
	}

	public static TestGroup GetTestGroup(TestType tType)
	{
		TestGroup testGroup = TestGroup.A;

		if (hashGroup.TryGetValue(tType, out testGroup) == false)
		{
			testGroup = TestGroup.A;
		}

		return testGroup;
	}
}
