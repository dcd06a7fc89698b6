/*
 * Holds whether the app runs as the free or the premium build and derives from that whether ads
 * and training are enabled. The singleton reads the stored premium flag when it is created.
 * Assigning BuildVersion recomputes both switches and then raises BuildVersionChanged.
 */
using System;

public class BuildManager
{
	public enum BuildType
	{
		FREE,
		PREMIUM
	}
	
	public delegate void BuildManagerEvent ();
	
	public static event BuildManagerEvent BuildVersionChanged;
	
	#region Singleton
	
	private static BuildManager _instance;
	
	private BuildManager ()
	{
		// Only the exact string "1" selects PREMIUM. A missing value defaults to "0", and any
		// other value means FREE.
		string result = SecurePlayerPrefs.GetString ("Premium", "0", Global.WSKey);

		if (result.Equals ("1")) {
			_buildVersion = BuildType.PREMIUM;
		} else {
			_buildVersion = BuildType.FREE;
		}

		ApplyChanges ();
	}
	
	public static BuildManager Instance {
		get {
			return _instance ?? (_instance = new BuildManager ());
		}
	}
	
	#endregion
	
	private BuildType _buildVersion;
	
	public BuildType BuildVersion {
		get { 
			return _buildVersion;
		}
		
		set {
			_buildVersion = value;

			ApplyChanges ();

			// Subscribers to this static event already see the updated AdsEnabled and
			// TrainingEnabled. The constructor does not raise it.
			if (BuildVersionChanged != null) {
				BuildVersionChanged ();
			}
		}
	}
	
	public bool AdsEnabled { get; private set; }
	public bool TrainingEnabled { get; private set; }

	private void ApplyChanges ()
	{
		if (_buildVersion == BuildType.FREE) {
			AdsEnabled = true;
			TrainingEnabled = false;
		} else if (_buildVersion == BuildType.PREMIUM) {
			AdsEnabled = false;
			TrainingEnabled = true;
		}
	}
}
