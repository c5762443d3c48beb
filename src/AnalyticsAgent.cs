/*
 * Wraps Firebase Analytics in a lazily created single instance that the game uses to log login,
 * tutorial, sign-up and level events. Init starts an asynchronous dependency check. Only if
 * dependencies are available does InitializeFirebase enable collection, set the user properties
 * and session timings, and then raise firebaseInitialized. Every event method and the reset and
 * instance-ID calls check that flag first. Any call made before setup finishes, or after the
 * dependency check fails, is silently ignored.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;
using System.Threading.Tasks;
using System;

public class AnalyticsAgent
{
	public static AnalyticsAgent Instance
	{
		get
		{
			if (_instance == null)
				_instance = new AnalyticsAgent ();
			return _instance;
		}
	}
	/// <summary>
	/// Set only as the last step of InitializeFirebase, so it stays false for the whole time the
	/// dependency check is running and forever if the check fails.
	/// </summary>
	protected bool firebaseInitialized = false;
	/// <summary>
	/// Starts as UnavailableOther and is overwritten with the status returned by the dependency
	/// check.
	/// </summary>
	Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

	private AnalyticsAgent ()
	{
	}

	public void Init ()
	{
		
		// This guard only catches an initialization that has already finished, because the flag is
		// raised inside the asynchronous continuation.
		if (firebaseInitialized) {
			UnityEngine.Debug.Log ("warnning FirebaseApp is already init...");
			return;
		}

		// The continuation runs after the check completes, and task.Result holds the resolved
		// status.
		Firebase.FirebaseApp.CheckAndFixDependenciesAsync ().ContinueWith (task => {
			dependencyStatus = task.Result;
			if (dependencyStatus == Firebase.DependencyStatus.Available) {
				InitializeFirebase ();
			} else {
				Debug.LogError (
					"Could not resolve all Firebase dependencies: " + dependencyStatus);
				// Firebase Unity SDK is not safe to use here.
			}
		});
	}

	void InitializeFirebase ()
	{
		DebugLog ("Enabling data collection.");
		FirebaseAnalytics.SetAnalyticsCollectionEnabled (true);
		DebugLog ("Set user properties.");
		FirebaseAnalytics.SetUserProperty(
			FirebaseAnalytics.UserPropertySignUpMethod,
			"Google");
		FirebaseAnalytics.SetUserId (CommonGameServer.UserID);
		// TimeSpan(hours, minutes, seconds) gives a 10-second minimum session here and a 30-minute
		// timeout on the next line.
		FirebaseAnalytics.SetMinimumSessionDuration(new TimeSpan(0, 0, 10));
		FirebaseAnalytics.SetSessionTimeoutDuration(new TimeSpan(0, 30, 0));
		// Raised after all settings are applied, so events are never logged against a
		// half-configured instance.
		firebaseInitialized = true;

	}

	public void Login ()
	{
		if (!firebaseInitialized)
			return;
		DebugLog ("Logging a login event.");
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
	}

	public void TutorialComplete(){
		if (!firebaseInitialized)
			return;
		DebugLog ("Logging a TutorialComplete event.");
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
	}
	public void SignUp(){
		if (!firebaseInitialized)
			return;
		DebugLog ("Logging a SignUp event.");
		FirebaseAnalytics.LogEvent(
			FirebaseAnalytics.EventSignUp,
			new Parameter(
				FirebaseAnalytics.ParameterSignUpMethod,
				"google"));
	}
	public void LevelUp(long lv){
		if (!firebaseInitialized)
			return;
		DebugLog ("Logging a level up event.");
		FirebaseAnalytics.LogEvent (
			FirebaseAnalytics.EventLevelUp,
			new Parameter(
				FirebaseAnalytics.ParameterLevel,
				lv));
	}
		
	public void ResetAnalyticsData ()
	{
		if (!firebaseInitialized)
			return;
		DebugLog ("Reset analytics data.");
		FirebaseAnalytics.ResetAnalyticsData ();
	}

	/// <summary>
	/// Returns null instead of a task when Firebase is not ready, so callers must check for null
	/// before waiting on the result.
	/// </summary>
	public Task<string> DisplayAnalyticsInstanceId ()
	{
		if (!firebaseInitialized)
			return null;
		// The continuation only logs the outcome and hands back the original task. Unwrap turns
		// the nested Task<Task<string>> into a Task<string>, so the caller sees the instance ID,
		// fault or cancellation of the original fetch.
		return FirebaseAnalytics.GetAnalyticsInstanceIdAsync ().ContinueWith (task => {
			if (task.IsCanceled) {
				DebugLog ("App instance ID fetch was canceled.");
			} else if (task.IsFaulted) {
				DebugLog (String.Format("Encounted an error fetching app instance ID {0}",
					task.Exception.ToString ()));
			} else if (task.IsCompleted) {
				DebugLog (String.Format("App instance ID: {0}", task.Result));
			}
			return task;
		}).Unwrap ();
	}

	public void DebugLog (string s)
	{
		Debug.Log (String.Format("AnalyticsAgent:{0}", s));
	}

	// static singleton instance
	static AnalyticsAgent _instance = null;
}
