/*
 * On its first enable, reads the "WeaponPacksStates" JSON string from Firebase Remote Config,
 * parses it into one flag per pack, and shows or hides each pack's GameObject by its flag. If the
 * JSON cannot be parsed, every pack stays visible because all flags start true. The flags are
 * applied only once per component, and EnableAllPacks can later show every pack without touching
 * the flags.
 */
using UnityEngine;
using Firebase.RemoteConfig;
using System;

/// <summary>
/// Weapons packs remote handler.
/// </summary>
public class WeaponsPackRemoteHandler : MonoBehaviour
{
	#region Nested type WeaponPacksStates

	/// <summary>
	/// States of weapon packs.
	/// </summary>
	[Serializable]
	class WeaponPacksStates
	{
		/// <summary>
		/// Field names must match the keys in the remote JSON for JsonUtility to fill them.
		/// </summary>
		public bool nationalKnives = true;
		public bool mysticalKnives = true;
		public bool militaryKnives = true;
		public bool huntingKnives = true;
		public bool holidayKnives = true;
		public bool giftKnives = true;
		public bool coldAndHotKnives = true;
		public bool brandKnives = true;
		public bool brandKnives2 = true;
		public bool boxOfAxes = true;
		public bool travelerKnives = true;
		public bool technoAndMagicKnives = true;
		public bool smallKnives = true;
		public bool allKnives = true;
	}

	#endregion	

	#region Serialized Fields

	[SerializeField]
	GameObject nationalKnivesGo;
	[SerializeField]
	GameObject mysticalKnivesGo;
	[SerializeField]
	GameObject militaryKnivesGo;
	[SerializeField]
	GameObject huntingKnivesGo;
	[SerializeField]
	GameObject holidayKnivesGo;
	[SerializeField]
	GameObject giftKnivesGo;
	[SerializeField]
	GameObject coldAndHotKnivesGo;	
	[SerializeField]
	GameObject brandKnivesGo;
	[SerializeField]
	GameObject brandKnives2Go;
	[SerializeField]
	GameObject boxOfAxesGo;
	[SerializeField]
	GameObject travelerKnivesGo;
	[SerializeField]
	GameObject technoAndMagicKnivesGo;
	[SerializeField]
	GameObject smallKnivesGo;
	[SerializeField]
	GameObject allKnivesPackGo;

	#endregion
	/// <summary>
	/// This is null until UpdatePacksState runs, so the properties below are read only from Init.
	/// </summary>
	private WeaponPacksStates packsStates;
	private bool inited;

	#region properties
	bool NationalKnives
	{
		get {return packsStates.nationalKnives;}
	}

	bool MysticalKnives
	{
		get {return packsStates.mysticalKnives;}
	}

	bool MilitaryKnives
	{
		get {return packsStates.militaryKnives;}
	}

	bool HuntingKnives
	{
		get {return packsStates.huntingKnives;}
	}

	bool HolidayKnives
	{
		get {return packsStates.holidayKnives;}
	}

	bool GiftKnives
	{
		get {return packsStates.giftKnives;}
	}

	bool ColdAndHotKnives
	{
		get {return packsStates.coldAndHotKnives;}
	}

	bool BrandKnives
	{
		get {return packsStates.brandKnives;}
	}

	bool BrandKnives2
	{
		get {return packsStates.brandKnives2;}
	}

	bool BoxOfAxes
	{
		get {return packsStates.boxOfAxes;}
	}

	bool TravelerKnives
	{
		get {return packsStates.travelerKnives;}
	}

	bool TechnoAndMagicKnives
	{
		get {return packsStates.technoAndMagicKnives;}
	}

	bool SmallKnives
	{
		get {return packsStates.smallKnives;}
	}

	bool AllKnives
	{
		get {return packsStates.allKnives;}
	}

    #endregion

	#region Unity lifecycle

	void OnEnable()
	{
		Init();
	}

	#endregion

	#region Private methods

	void UpdatePacksState()
	{
		const string key = "WeaponPacksStates";
		string weaponPacksStatesString;
		
	    // Reads whatever value is currently active; nothing here fetches or activates the config.
	    ConfigValue packsStatesJson = FirebaseRemoteConfig.GetValue(key);
		weaponPacksStatesString = packsStatesJson.StringValue;
		// The all-true defaults stay in place unless parsing yields an object.
		packsStates = new WeaponPacksStates();

		WeaponPacksStates parsedStates = null;

		try
		{
			// Malformed JSON makes FromJson throw; the exception is swallowed so the defaults
			// apply.
			parsedStates = JsonUtility.FromJson<WeaponPacksStates>(weaponPacksStatesString);
		}
		catch (Exception)
		{
		}

		if (parsedStates != null)
		{
			packsStates = parsedStates;
		}
	}

	void Init()
	{
		// Because of this guard, later enables keep whatever states the packs currently have,
		// including states set by EnableAllPacks.
		if (inited) return;
		
		UpdatePacksState();

		nationalKnivesGo.SetActive(NationalKnives);
		mysticalKnivesGo.SetActive(MysticalKnives);
		militaryKnivesGo.SetActive(MilitaryKnives);
		huntingKnivesGo. SetActive(HuntingKnives);
		holidayKnivesGo. SetActive(HolidayKnives);
		giftKnivesGo.SetActive(GiftKnives);
		coldAndHotKnivesGo.SetActive(ColdAndHotKnives);
		brandKnivesGo.SetActive(BrandKnives);
		brandKnives2Go.SetActive(BrandKnives2);
		boxOfAxesGo.SetActive(BoxOfAxes);
		travelerKnivesGo.SetActive(TravelerKnives);
		technoAndMagicKnivesGo.SetActive(TechnoAndMagicKnives);
		smallKnivesGo.SetActive(SmallKnives);
		allKnivesPackGo.SetActive(AllKnives);

		inited = true;
	}


	#endregion

    #region public methods 

	/// <summary>
	/// Changes only the GameObjects. If this is called before the first enable, Init later
	/// reapplies the remote flags.
	/// </summary>
	public void EnableAllPacks()
	{		
		nationalKnivesGo.SetActive(true);
		mysticalKnivesGo.SetActive(true);
		militaryKnivesGo.SetActive(true);
		huntingKnivesGo. SetActive(true);
		holidayKnivesGo. SetActive(true);
		giftKnivesGo.SetActive(true);
		coldAndHotKnivesGo.SetActive(true);
		brandKnivesGo.SetActive(true);
		brandKnives2Go.SetActive(true);
		boxOfAxesGo.SetActive(true);
		travelerKnivesGo.SetActive(true);
		technoAndMagicKnivesGo.SetActive(true);
		smallKnivesGo.SetActive(true);
		allKnivesPackGo.SetActive(true);
	}

    #endregion
}
