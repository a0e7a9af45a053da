/*
 * Keeps the persistent game state and the tuning values read from a cloud document's "stringVars"
 * and "intVars" sheets. Once GBNHZinit reports loading, InitData reads both sheets. It then either
 * loads the save file and overwrites its names, prices and level caps from config, or builds fresh
 * data from config. After that it parses the player, bot and booster settings and saves. It also
 * owns a full-screen fader image that scenes use for transitions.
 */
using LANRIDOR;
using LANRIDOR.ProjectWT;
using SaveGameFree;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

//Синглтон для сохранения и загрузки данных игры
//Через него же происходит работа с данными из облачного конфига
public class SaverGameData : PersistentSingleton<SaverGameData>
{
	[Serializable]
	public class ConfigVarsString
	{
		public string name;
		public string value;
	}

	[Serializable]
	public class ConfigVarsInt
	{
		public string name;
		public int value;
	}

	/// <summary>
	/// These are parallel lists: entry i of names, prices and maxLvl all describe car i.
	/// </summary>
	[Serializable]
	public class ConfigCars
	{
		public List<string> names;
		public List<int> prices;
		public List<int> maxLvl;
	}

	[Serializable]
	public class ConfigSkins
	{
		public List<string> names;
		public List<int> prices;
	}

	[Serializable]
	public class ConfigLocations
	{
		public List<string> names;
		public List<int> prices;
	}

	//имя сохраняемого файла
	public static string fileName = "gameData";
	public string cloudDocumentID;

	[Space(10)] 
	public int currentLocation;			
	
	[Space(10)] 
	public List<int> dataUpgradesPrice;
	
	[Header("Data Player")]
	public AmmoData dataTurelPlayer;
	public AmmoData dataMissilePlayer;
	public HealthData dataHealthPlayer;
	
	[Header("Data Bots")]
	public AmmoData dataTurelBot;
	public AmmoData dataMissileBot;
	public HealthData dataHealthBot;
	
	[Header("Data")]
	public int radiusAgrRange;
	public int calculateReward;
	public int speedDriving;
	public int steeringAngle;
	public int speedBullet;
	public int speedMissile;
	public int probabilityFlee;
	public int probabilityBoosterFirstAid;
	public int probabilityBoosterMissile;
	public int probabilityBoosterMissileOneShot;
	public int probabilityBoosterAcceleration;

	[Header("Data for Save")]
	public GameData gameData;
	
	private ConfigVarsString[] cfgString;
	private ConfigVarsInt[] cfgInt;
	
	[HideInInspector]
	public bool goInShop = false;

	[HideInInspector]
	public Canvas Canvas;
	[HideInInspector]
	public Image Fader;

	private Color colorOn 	= new Color(0, 0, 0, 1);
	private Color colorOff 	= new Color(0, 0, 0, 0);
	
	/// <summary>
	/// Saver is initialised here, before InitData can run from Start, and the canvas and fader come
	/// from this object and its children.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
				
		Saver.Initialize();

		Canvas = GetComponent<Canvas>();
		Fader = GetComponentInChildren<Image>();
	}

	private void Start() {		
		GBNHZinit.AddOnLoadListener(InitData);
	}

	/// <summary>
	/// The sheets are read first because CheckSaveData, InitGameData and every setting below look
	/// values up through GetString and GetInt.
	/// </summary>
	private void InitData(bool ok)
	{
		GBNHZinit.RemoveOnLoadListener(InitData);

		cfgString = LANRIDORCloud.ReadSheet<ConfigVarsString>(cloudDocumentID, "stringVars");
		cfgInt = LANRIDORCloud.ReadSheet<ConfigVarsInt>(cloudDocumentID, "intVars");

		if (Saver.IsGameSaved(fileName))
		{
			LoadGame();
			CheckSaveData();
		}
		else {
			InitGameData();
		}

		// Several sheet values hold JSON text; upgradesPrice is wrapped as an object with a data
		// list because JsonUtility cannot parse a bare top-level array.
		dataUpgradesPrice = JsonUtility.FromJson<ListInt>(GetString("upgradesPrice")).data;

		dataTurelPlayer 	= JsonUtility.FromJson<AmmoData>(GetString("turelPlayer"));
		dataMissilePlayer 	= JsonUtility.FromJson<AmmoData>(GetString("missilePlayer"));
		dataHealthPlayer 	= JsonUtility.FromJson<HealthData>(GetString("healthPlayer"));

		dataTurelBot 		= JsonUtility.FromJson<AmmoData>(GetString("turelBot"));
		dataMissileBot 		= JsonUtility.FromJson<AmmoData>(GetString("missileBot"));
		dataHealthBot 		= JsonUtility.FromJson<HealthData>(GetString("healthBot"));
		radiusAgrRange 		= GetInt("radiusAgrRange");
		calculateReward 	= GetInt("calculateReward");
		speedDriving 		= GetInt("speedDriving");
		steeringAngle 		= GetInt("steeringAngle");
		speedBullet 		= GetInt("speedBullet");
		speedMissile 		= GetInt("speedMissile");
		probabilityFlee 	= GetInt("probabilityFlee");

		probabilityBoosterFirstAid 		 = GetInt("probabilityBoosterFirstAid");
		probabilityBoosterMissile 		 = GetInt("probabilityBoosterMissile");
		probabilityBoosterMissileOneShot = GetInt("probabilityBoosterMissileOneShot");
		probabilityBoosterAcceleration 	 = GetInt("probabilityBoosterAcceleration");

		SaveGame();
	}	
	
	/// <summary>
	/// Matches saved entries to config by index, so every config list must be at least as long as
	/// the saved cars, skins and locations, or the indexing throws. Only name, price and maxLvl are
	/// rewritten; other saved fields stay as loaded.
	/// </summary>
	private void CheckSaveData()
	{	
		ConfigCars cfgCars = JsonUtility.FromJson<ConfigCars>(GetString("cars"));
		ConfigSkins cfgSkins = JsonUtility.FromJson<ConfigSkins>(GetString("skins"));
		ConfigLocations cfgLocs = JsonUtility.FromJson<ConfigLocations>(GetString("locations"));
		
		for (int i = 0; i < gameData.cars.Count; i++)
		{
			if (gameData.cars[i].name != cfgCars.names[i]) {
				gameData.cars[i].name = cfgCars.names[i];
			}
			if (gameData.cars[i].price != cfgCars.prices[i]) {
				gameData.cars[i].price = cfgCars.prices[i];
			}
			if (gameData.cars[i].maxLvl != cfgCars.maxLvl[i]) {
				gameData.cars[i].maxLvl = cfgCars.maxLvl[i];
			}
			
			List<SkinData> skins = gameData.cars[i].skins;
			// Every car's skins are checked against the same shared skin list by position j.
			for (int j = 0; j < skins.Count; j++)
			{
				if (skins[j].name != cfgSkins.names[j]) {
					skins[j].name = cfgSkins.names[j];
				}
				if (skins[j].price != cfgSkins.prices[j]) {
					skins[j].price = cfgSkins.prices[j];
				}
			}
		}

		for (int i = 0; i < gameData.locations.Count; i++)
		{
			if (gameData.locations[i].name != cfgLocs.names[i]) {
				gameData.locations[i].name = cfgLocs.names[i];
			}
			if (gameData.locations[i].price != cfgLocs.prices[i]) {
				gameData.locations[i].price = cfgLocs.prices[i];
			}
		}
	}

	private void InitGameData()
	{
		gameData = new GameData();
		ConfigCars cfgCars = JsonUtility.FromJson<ConfigCars>(GetString("cars"));
		ConfigSkins cfgSkins = JsonUtility.FromJson<ConfigSkins>(GetString("skins"));

		//создаём в игре машины согласно конфигу
		gameData.cars = new List<CarData>();
		for (int i = 0; i < cfgCars.names.Count; i++)
		{
			// If several cars start as bought, the loop leaves currentCar on the last of them.
			CarData item = new CarData(cfgCars.names[i], cfgCars.prices[i], cfgCars.maxLvl[i], cfgSkins);
			if (item.isBought)
			{
				//текущей становится купленная машина
				gameData.currentCar.Value = i;
			}
			gameData.cars.Add(item);
		}

		ConfigLocations cfgLocs = JsonUtility.FromJson<ConfigLocations>(GetString("locations"));

		//создаём в игре уровни согласно конфигу
		gameData.locations = new List<LocationData>();
		for (int i = 0; i < cfgLocs.names.Count; i++)
		{
			LocationData item = new LocationData(cfgLocs.names[i], cfgLocs.prices[i]);
			gameData.locations.Add(item);
		}
		
		// Five tutorial flags, all starting as shown.
		gameData.showTutorial = new List<bool> 
		{true, true, true, true, true};
	}

	
	private string GetString(string key) {
		// An empty sheet gives an empty string; a key not in the sheet gives null.
		if (cfgString.Length < 1)
		return string.Empty;
				
		return cfgString.Where(x => x.name == key)
						.Select(x => x.value).FirstOrDefault();
	}

	private int GetInt(string key) {
		// An empty sheet gives Int32.MinValue, but a missing key in a filled sheet gives 0, the
		// int default from FirstOrDefault.
		if (cfgInt.Length < 1)
			return Int32.MinValue;
				
		return cfgInt.Where(x => x.name == key)
						.Select(x => x.value).FirstOrDefault();
	}

	[Serializable]
	public class ListInt
    {
		public List<int> data;
    }
	
	public void SaveGame()
	{
		//сохранение
		Saver.Save(gameData, fileName);
	}

	public void LoadGame()
	{
		//загрузка
		gameData = Saver.Load<GameData>(fileName);
	}

	/// <summary>
	/// A state of true fades from transparent to opaque black, and false does the reverse; for
	/// example, FaderOn(true, 0.5f) raises alpha from 0 to 1 over 0.5 s. Input is blocked while
	/// fading and stays blocked only if the fader ends opaque. The callback runs after the fade and
	/// never runs when Fader is null.
	/// </summary>
	public virtual void FaderOn(bool state, float duration, Action callback = null)
	{
		if (Fader != null)
		{
			Fader.gameObject.SetActive(true);

			Fader.color = (state) ? colorOff : colorOn;

			Fader.DOColor(state ? colorOn : colorOff, duration)
				.OnStart(() => Fader.raycastTarget = true)
				.OnComplete(() => 
				{
					Fader.raycastTarget = state;
					if (callback != null) callback();
				});
		}
	}
}
