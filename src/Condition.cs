/*
 * Condition holds designer-set requirements and reports whether they currently hold. The
 * requirements cover held items, abilities, counter values, the current hero, the active and
 * previous scene, the last targeted object and the alt-title option. IsSatisfiedInGameState tests
 * a passed CrystalGameState's current party leader, but only for items, abilities and counters.
 * IsSatisfied reads live singletons and covers every requirement. Both return false at the first
 * failing check, and ToString and GetFormattedString turn the configuration into readable text.
 */
using System.Text;
using UnityEngine;
using AdvancedInspector;

using System.Collections.Generic;

namespace AdventureCore
{
	[System.Serializable]
	public class Condition
	{
		/// <summary>
		/// When true, both evaluators return false before any other test runs, and ToString wraps
		/// the whole summary in "never (...)".
		/// </summary>
		[Tooltip("Use this for hidden interactables.")]
		[SerializeField]
		bool _never;

		/// <summary>
		/// Passes if at least one listed item is held; an empty array skips the test.
		/// </summary>
		[DontAllowSceneObject] [SerializeField]
		ItemData[] _requiresOneOfTheseItems = new ItemData[0];
		
		/// <summary>
		/// Every listed item must be held; an empty array skips the test.
		/// </summary>
		[DontAllowSceneObject] [SerializeField]
		ItemData[] _requiresAllOfTheseItems = new ItemData[0];
		
		/// <summary>
		/// Fails if any listed item is held.
		/// </summary>
		[DontAllowSceneObject] [SerializeField]
		ItemData[] _mustNotHaveTheseItems = new ItemData[0];
		
		[DontAllowSceneObject] [SerializeField]
		AbilityData[] _mustHaveTheseAbilities = new AbilityData[0];

		[DontAllowSceneObject] [SerializeField]
		AbilityData[] _mustNotHaveTheseAbilities = new AbilityData[0];

		/// <summary>
		/// Only IsSatisfied compares this with SceneWrangler.instance.ActiveScene; null or empty
		/// means no scene requirement.
		/// </summary>
		[DontAllowSceneObject] [SerializeField]
		string CurrentScene;

		/// <summary>
		/// Only IsSatisfied compares this with SceneWrangler.instance.LastScene; null or empty
		/// means no requirement.
		/// </summary>
		[DontAllowSceneObject] [SerializeField]
		string LastScene;

		/// <summary>
		/// Checked only by IsSatisfied against SceneManager.instance.LastTargetId; a null or empty
		/// list skips the test.
		/// </summary>
		public List<TargetId> MustHaveTargetedObjs;
		public List<TargetId> MustNotHaveTargetedObjs;
	
		/// <summary>
		/// Passed to every dynamic-data query in IsSatisfied; IsSatisfiedInGameState always checks
		/// only the leader, whatever this says.
		/// </summary>
		public bool CheckPartyLeaderOnly = false;

		/// <summary>
		/// Each entry must return true from TestCounterValue for the condition to pass.
		/// </summary>
		public CounterTest[] _counterTests;

		/// <summary>
		/// HeroNum.None turns the hero test off; any other value must equal
		/// SceneManager.instance.CurrentHero.hero.
		/// </summary>
		public HeroNum MustBeHero = HeroNum.None;

		/// <summary>
		/// These two flags require the saved altTitle option to be off or on respectively; they are
		/// tested only by IsSatisfied.
		/// </summary>
		public bool AltTitleInactive = false;
		public bool AltTitleActive = false;

		public Condition()
		{
		}

		/// <summary>
		/// Builds a condition with exactly one counter test, leaving the item and ability arrays at
		/// their empty defaults.
		/// </summary>
		public Condition(CounterTest counterTest)
		{
			_counterTests = new CounterTest[1];
			_counterTests[0] = counterTest;
		}

		/// <summary>
		/// Evaluates against a game-state snapshot instead of the live managers, and ignores the
		/// hero, scene, target and alt-title fields.
		/// </summary>
		public bool IsSatisfiedInGameState(CrystalGameState gameState)
		{
			if( _never )
			{
				return false;
			}

			// The current party's leader is looked up once, and its inventory and ability list are
			// reused by every check below.
			List<InventoryRecord> leaderInventory = gameState.Parties[gameState.CurrentParty].Leader.Inventory;
			List<string> leaderAbilities = gameState.Parties[gameState.CurrentParty].Leader.Abilities;

			//check - require one item
			if( _requiresOneOfTheseItems.Length > 0 )
			{
				// Example: with the list {A, B} and an inventory holding only B, A misses, B hits,
				// the loop breaks and the test passes.
				bool foundOneItem = false;
				for( int i = 0; i < _requiresOneOfTheseItems.Length; ++i )
				{
					if(InventoryHasItem(leaderInventory, _requiresOneOfTheseItems[i]))
					{
						foundOneItem = true;
						break;
					}
				}
				
				if( !foundOneItem )
				{
					return false;
				}
			}
			
			//check - require all items
			if( _requiresAllOfTheseItems.Length > 0 )
			{
				for( int i = 0; i < _requiresAllOfTheseItems.Length; ++i )
				{
					if( !InventoryHasItem(leaderInventory, _requiresAllOfTheseItems[i]) )
					{
						return false;
					}
				}
			}
			
			//check - must not have items
			if( _mustNotHaveTheseItems.Length > 0 )
			{
				for( int i = 0; i < _mustNotHaveTheseItems.Length; ++i )
				{
					if( InventoryHasItem(leaderInventory, _mustNotHaveTheseItems[i]) )
					{
						return false;
					}
				}
			}
			
			//check - must have abilities
			if( _mustHaveTheseAbilities.Length > 0 )
			{
				for( int i = 0; i < _mustHaveTheseAbilities.Length; ++i )
				{
					// Abilities match when one of the leader's ability strings equals the
					// ability's Guid.
					bool found = HasAbility(leaderAbilities, _mustHaveTheseAbilities[i]);

					if(!found)
					{
						return false;
					}
				}
			}
			
			//check - must not have abilities
			if( _mustNotHaveTheseAbilities.Length > 0 )
			{
				for( int i = 0; i < _mustNotHaveTheseAbilities.Length; ++i )
				{
					if( HasAbility(leaderAbilities, _mustNotHaveTheseAbilities[i]) )
					{
						return false;
					}
				}
			}

			//check - counters
			if( _counterTests.Length > 0 )
			{
				for( int i = 0; i < _counterTests.Length; ++i )
				{
					// Counter tests take no game-state argument, so this step does not depend on
					// gameState.
					bool result = _counterTests[i].TestCounterValue();

					if( !result )
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Counts only counter tests, not item or ability requirements; a null array yields 0.
		/// </summary>
		public int GetNumConditionTests()
		{
			if(_counterTests != null)
			{
				return _counterTests.Length;
			}

			return 0;
		}

		/// <summary>
		/// Linear scan comparing each stored string with ability.Guid; an empty list gives false.
		/// </summary>
		bool HasAbility(List<string> abilityNames, AbilityData ability)
		{
			foreach( string s in abilityNames )
			{
				if(s == ability.Guid)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Inventory records match items by Guid equality, scanned linearly; an empty inventory
		/// gives false.
		/// </summary>
		bool InventoryHasItem(List<InventoryRecord> inventory, ItemData item)
		{
			foreach( InventoryRecord r in inventory )
			{
				if(r.Guid == item.Guid)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Live evaluation: the item and ability checks go through the dynamic data manager and
		/// honour CheckPartyLeaderOnly, then the counter, hero, scene, target and alt-title tests
		/// follow in that order.
		/// </summary>
		public bool IsSatisfied
		{
			get
			{
				if( _never )
				{
					return false;
				}
				
				// Fetched once and shared by the five item and ability queries.
				var dyn = GameManager.instance._dynamicDataManager;

				//check - require one item
				if( _requiresOneOfTheseItems.Length > 0 && !dyn.HasOneOfItems(_requiresOneOfTheseItems, CheckPartyLeaderOnly))
				{
					return false;
				}
				
				//check - require all items
				if( _requiresAllOfTheseItems.Length > 0 && !dyn.HasItems(_requiresAllOfTheseItems, CheckPartyLeaderOnly))
				{
					return false;
				}
				
				//check - must not have items
				if( _mustNotHaveTheseItems.Length > 0 && !dyn.DoesNotHaveItems(_mustNotHaveTheseItems, CheckPartyLeaderOnly))
				{
					return false;
				}
				
				//check - must have abilities
				if( _mustHaveTheseAbilities.Length > 0 && !dyn.HasAbilities(_mustHaveTheseAbilities, CheckPartyLeaderOnly))
				{
					return false;
				}
				
				//check - must not have abilities
				if( _mustNotHaveTheseAbilities.Length > 0 && !dyn.DoesNotHaveAbilities(_mustNotHaveTheseAbilities, CheckPartyLeaderOnly))
				{
					return false;
				}

				//check - counters
				if( _counterTests.Length > 0 )
				{
					for( int i = 0; i < _counterTests.Length; ++i )
					{
						bool result = _counterTests[i].TestCounterValue();

						if( !result )
						{
							return false;
						}
					}
				}

				//check - current hero
				if(MustBeHero != HeroNum.None)
				{
					if(SceneManager.instance.CurrentHero.hero != MustBeHero)
					{
						return false;
					}
				}

				//check last scene
				if( LastScene != null && LastScene.Length > 0)
				{
					if(LastScene != SceneWrangler.instance.LastScene)
					{
						return false;
					}
				}

				//check current scene
				if( CurrentScene != null && CurrentScene.Length > 0)
				{
					if(CurrentScene != SceneWrangler.instance.ActiveScene)
					{
						return false;
					}
				}

				//check must have targeted
				if( MustHaveTargetedObjs != null && MustHaveTargetedObjs.Count > 0)
				{
					// When SceneManager.instance is null, both targeted-object tests are skipped
					// and count as passed.
					if(SceneManager.instance != null)
					{
						if(!MustHaveTargetedObjs.Contains(SceneManager.instance.LastTargetId))
						{
							return false;
						}
					}
				}

				//check must not have targeted
				if( MustNotHaveTargetedObjs != null && MustNotHaveTargetedObjs.Count > 0)
				{
					if(SceneManager.instance != null)
					{
						if(MustNotHaveTargetedObjs.Contains(SceneManager.instance.LastTargetId))
						{
							return false;
						}
					}
				}

				// Both alt-title tests pass when GameManager.instance is null.
				if(AltTitleActive)
				{
					if(GameManager.instance != null)
					{
						if(!GameManager.instance._saveManager.Options.altTitle)
						{
							return false;
						}	
					}
				}

				if(AltTitleInactive)
				{
					if(GameManager.instance != null)
					{
						if(GameManager.instance._saveManager.Options.altTitle)
						{
							return false;
						}	
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Sections are appended back to back with no separator, for example "requires one of {Key,
		/// Map}must not have {Lamp}". The item, ability and counter groups each end in '}', which
		/// GetFormattedString splits on.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// The "never (" opened here is closed before the targeted-object lists, so those lists
			// appear outside the parentheses.
			if(_never)
			{
				sb.Append("never (");
			}

			AddItemList(ref sb, _requiresOneOfTheseItems, "requires one of");
			AddItemList(ref sb, _requiresAllOfTheseItems, "requires all of");
			AddItemList(ref sb, _mustNotHaveTheseItems, "must not have");
			AddAbilityList(ref sb, _mustHaveTheseAbilities, "must have abilities");
			AddAbilityList(ref sb, _mustNotHaveTheseAbilities, "must not have abilities");
			AddCounterTestList(ref sb, _counterTests);

			if(MustBeHero != HeroNum.None)
			{
				sb.Append("Must be hero: " + MustBeHero);
			}

			if(!string.IsNullOrEmpty(CurrentScene))
			{
				sb.Append("Current scene: " + CurrentScene);
			}

			if(!string.IsNullOrEmpty(LastScene))
			{
				sb.Append("Last scene: " + LastScene);
			}

			if(AltTitleActive)
			{
				sb.Append("Alt title must be active");
			}

			if(AltTitleInactive)
			{
				sb.Append("Alt title must NOT be active");
			}

			if(_never)
			{
				sb.Append(")");
			}

			if( MustHaveTargetedObjs != null && MustHaveTargetedObjs.Count > 0)
			{
				sb.Append("must have targeted: ");
				foreach(TargetId obj in MustHaveTargetedObjs)
				{
					if(obj != null)
					{
						sb.Append(obj.name + ", ");
					}
				}

				// Trims the trailing ", " after the last name; if every entry was null, the text
				// ends in ": " and nothing is removed.
				if(sb[sb.Length - 2] == ',')
				{
					sb.Remove(sb.Length - 2, 2);
				}
			}

			if( MustNotHaveTargetedObjs != null && MustNotHaveTargetedObjs.Count > 0)
			{
				sb.Append("must not have targeted: ");
				foreach(TargetId obj in MustNotHaveTargetedObjs)
				{
					if(obj != null)
					{
						sb.Append(obj.name + ", ");
					}
				}

				if(sb[sb.Length - 2] == ',')
				{
					sb.Remove(sb.Length - 2, 2);
				}
			}

			return sb.ToString();
		}

		public string GetFormattedString()
		{
			// Splitting drops each '}', so the loop appends it again and puts a newline between
			// non-empty pieces. Example: "requires one of {Key}{Count>1}" splits into "requires
			// one of {Key", "{Count>1" and "", which gives "requires one of {Key}\n{Count>1}".
			string[] splitList = ToString().Split('}');
			string s = "";
			foreach(string str in splitList)
			{
				if(!string.IsNullOrEmpty(str))
				{
					if(s.Length > 0)
					{
						s += "\n";
					}

					s += str;
					s += "}";
				}
			}

			return s;
		}

		/// <summary>
		/// Appends nothing for a null or empty array; otherwise it writes the label and the names
		/// in braces, separated by ", ".
		/// </summary>
		void AddItemList(ref StringBuilder sb, ItemData[] items, string listName)
		{
			if(items == null) return;
			if(items.Length == 0) return;

			sb.Append(listName);
			sb.Append(" {");

			if(items.Length > 0)
			{
				// Unity's object-to-bool test prints "null" for missing or destroyed assets
				// instead of throwing.
				string n = items[0] ? items[0].DisplayName : "null";
				sb.Append(n);

				for(int i = 1; i < items.Length; ++i)
				{
					sb.Append(", ");

					n = items[i] ? items[i].DisplayName : "null";
					sb.Append(n);
				}
			}
			
			sb.Append("}");
		}

		void AddAbilityList(ref StringBuilder sb, AbilityData[] abilities, string listName)
		{
			if(abilities == null) return;
			if(abilities.Length == 0) return;

			sb.Append(listName);
			sb.Append(" {");
			
			string n = abilities[0] ? abilities[0].DisplayName : "null";
			sb.Append(n);

			for(int i = 1; i < abilities.Length; ++i)
			{
				sb.Append(", ");
				sb.Append(abilities[i] ? abilities[i].DisplayName : "null");
			}
			
			sb.Append("}");
		}

		/// <summary>
		/// Counter tests are written in braces with no label, using each element's own ToString.
		/// </summary>
		void AddCounterTestList(ref StringBuilder sb, CounterTest[] counterTests)
		{
			if(counterTests == null) return;
			if(counterTests.Length == 0) return;

			sb.Append("{");
			sb.Append(counterTests[0].ToString());
			for(int i = 1; i < counterTests.Length; ++i)
			{
				sb.Append(", ");
				sb.Append(counterTests[i].ToString());
			}
			
			sb.Append("}");
		}
	}
}
