/*
 * Builds shop balance data from integer tables and keeps per-character progress in PlayerPrefs. A
 * lazily created singleton holds the item, skill and character lists. Skills must be initialised
 * before characters, because each character reads the singleton's skill list to build one
 * CharacterSkill per skill. IsInited turns true only after characters are loaded. Lookups scan the
 * lists by name and return 0 or null when nothing matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillBalance
{
	public string name;
	public int baseValue;
	public List<int> costs;
	public List<int> values;
	

	public SkillBalance(string skillName, Dictionary<string, int> data) 
	{
		name = skillName;
		costs = new List<int>();
		values = new List<int>();
		baseValue = data["baseValue"];

		// Keys starting with "value" or "cost" are appended in the order the dictionary enumerates
		// them, and that order decides which level each entry serves; baseValue matches neither
		// prefix.
		foreach(string var in data.Keys)
		{
			if(var.IndexOf("value") == 0)
			{
				values.Add(data[var]);
			}

			if(var.IndexOf("cost") == 0)
			{
				costs.Add(data[var]);
			}
		}
	}
}

public class CharacterSkill
{
	public string skillName;
	public string characterName;

	public int minLevel;
	public int maxLevel;

	public int currentLevel;

	public string varSkillLevel;

	public CharacterSkill(string skillName, string characterName, int minLevel, int maxLevel)
	{
		this.skillName = skillName;
		this.characterName = characterName;

		this.minLevel = minLevel;
		this.maxLevel = maxLevel;

		// The saved level key joins both names, so character Hero and skill Speed give
		// Hero_Speed_LEVEL.
		varSkillLevel = characterName + "_" + skillName + "_LEVEL";

		if(!PlayerPrefs.HasKey(varSkillLevel))
		{
			PlayerPrefs.SetInt(varSkillLevel, minLevel);
		}

		// Clamping keeps a stored level within the given minLevel and maxLevel.
		currentLevel = Mathf.Clamp(PlayerPrefs.GetInt(varSkillLevel), minLevel, maxLevel);
	}

	public void Upgrade()
	{
		// At the cap the level stays put: with max 10, a level of 10 remains 10 but is still
		// saved.
		currentLevel = Mathf.Clamp(currentLevel + 1, minLevel, maxLevel);
		PlayerPrefs.SetInt(varSkillLevel, currentLevel);
	}
}

public class CharacterBalance
{
	public string name;
	public bool onStart;
	public int cost;
	public List<CharacterSkill> skills;

	public string varHasCharacter; 

	public string varCost = "%CHARACTER_COST%";
	
	public CharacterBalance(string characterName, Dictionary<string, int> data) 
	{
		skills = new List<CharacterSkill>();
		name = characterName;
		
		onStart = data["onStart"] == 0 ? false : true;
		cost = data["cost"];

		// Ownership is saved under "HAS " plus the name and is seeded from onStart only when no
		// value exists yet.
		varHasCharacter = "HAS " + name;

		if(!PlayerPrefs.HasKey(varHasCharacter))
		{
			PlayerPrefs.SetInt(varHasCharacter, onStart ? 1 : 0);
		}

		foreach(SkillBalance skill in LANRIDORShopBalance.Instance.skills)
		{
			// Each skill gets levels 0 to 10 unless the row has keys named after the skill with
			// _MIN or _MAX appended.
			int min = 0;
			int max = 10;

			if(data.ContainsKey(skill.name + "_MIN"))
			{
				min = data[skill.name + "_MIN"];
			}

			if(data.ContainsKey(skill.name + "_MAX"))
			{
				max = data[skill.name + "_MAX"];
			}

			skills.Add(new CharacterSkill(skill.name, name, min, max));
		}
	}
}

public class LANRIDORShopBalance
{
	private static LANRIDORShopBalance instance;

	public List<ItemBalance> items;
	public List<SkillBalance> skills;
	public List<CharacterBalance> characters;

	private LANRIDORShopBalance()
	{
		IsInited = false;
	}

	public static LANRIDORShopBalance Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new LANRIDORShopBalance();
			}

			return instance;
		}
	}

	public bool IsInited {get; private set;}

	public void InitItemsBalance(ItemBalanceSerialized[] balance)
	{
		items = new List<ItemBalance>();

		for(int i = 0; i < balance.Length; i ++)
		{
			items.Add(new ItemBalance(balance[i]));
		}
	}

	public void InitSkillsBalnce(SheetTable<int> balance)
	{
		skills = new List<SkillBalance>();

		foreach(string var in balance.rowNames)
		{
			skills.Add(new SkillBalance(var, balance.GetRow(var)));
		}
	}

	public void InitCharactersBalnce(SheetTable<int> balance)
	{
		characters = new List<CharacterBalance>();
		
		foreach(string var in balance.rowNames)
		{
			characters.Add(new CharacterBalance(var, balance.GetRow(var)));
		}

		IsInited = true;
	}

	public CharacterSkill GetCharacterSkill(string characterName, string skillName)
	{
		foreach(CharacterBalance character in characters)
		{
			if(character.name == characterName)
			{
				return character.skills.Find(x => x.skillName == skillName);
			}
		}

		return null;
	}

	public int GetSkillValue(string skillName, int level)
	{
		foreach(SkillBalance skill in skills)
		{
			if(skill.name == skillName)
			{
				// Level 0 or below yields baseValue, and level n yields values[n-1], so level 1
				// reads the first value; a level past the list returns 0.
				if(level <= 0 )
				{
					return skill.baseValue;
				}

				if(level <= skill.values.Count)
				{
					return skill.values[level - 1];
				}

				return 0;
			}
		}

		return 0;
	}

	public int GetSkillCost(string skillName, int level)
	{
		foreach(SkillBalance skill in skills)
		{
			if(skill.name == skillName)
			{
				// Costs are indexed by level directly, unlike values, so level 0 reads costs[0];
				// out-of-range levels cost 0.
				return (level < 0 || level >= skill.costs.Count) ? 0 : skill.costs[level];
			}
		}
		return 0;
	}
}
