/*
 * Builds a text stack trace of the current call, one method per line, starting with this method's
 * own frame.
 */
using UnityEngine;
using System.Diagnostics;

public static class SystemHelper {

	public static string GetCurrentStackTrace(){
		string stack = string.Empty;

		StackTrace stackTrace = new StackTrace(true);

		for (int i=0; i<stackTrace.FrameCount; i++){
			StackFrame sf = stackTrace.GetFrame (i);

			stack += sf.GetMethod ().ToString () + "\n";
		}

		return stack;
	}
}
