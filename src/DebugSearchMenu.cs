/*
 * Debug menu that finds counters, scenes, items and abilities by name and acts on the one picked.
 * Setup runs once: it wraps every catalog counter, scene name, item and ability in a
 * DebugSearchable subclass and joins them into one array, which UpdateSearch reads, so Setup must
 * run before any search. UpdateSearch keeps the indexes of entries whose name contains the search
 * text, ignoring case, and labels the fixed buttons with the first matches. A click runs that
 * entry's action and then refreshes the labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdventureCore;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace AdventureCore
{
public class DebugSearchMenu : MonoBehaviour {

    [SerializeField]
    private Button[] optionButtons;

    [SerializeField]
    private InputField searchField;

    /// <summary>
    /// Indexes into searchables of the current matches, in array order; button i shows choices[i].
    /// </summary>
    private List<int> choices = new List<int>();
    private string CurrentSearch = "";

    private StaticDataCatalog _catalog;
    private DebugSearchable[] searchables;

    private bool HasBeenSetup;

    public void Setup () {
        if (HasBeenSetup)
        {
            return;
        }

        HasBeenSetup = true;

        _catalog = GameManager.instance._staticDataManager.DataCatalog;
        searchables = GetCounterArray();
        // The order of concatenation sets the order of results: counters, then scenes, items and
        // abilities.
        searchables = searchables.Concat(GetSceneArray()).ToArray();
        searchables = searchables.Concat(GetItemArray()).ToArray();
        searchables = searchables.Concat(GetAbilityArray()).ToArray();


        for (int i = 0; i < optionButtons.Length; i++)
        {
            // A copy of i for each iteration; capturing the shared loop variable would make every
            // button pass optionButtons.Length.
            int temp = i;
            optionButtons[i].onClick.AddListener(() => { OnClick(temp); });
        }
        
        UpdateSearch(CurrentSearch);
    }

    public void Start()
    {
        searchField.text = "";
        UpdateSearch("");
        searchField.ActivateInputField();
    }

    private DebugSearchable[] GetCounterArray()
    {
        DebugSearchable[] _array = new DebugSearchable[_catalog.Counters.Count];

        for(int i = 0; i < _catalog.Counters.Count; i++)
        {
            _array[i] = new DebugSearchCounter(_catalog.Counters[i]);
        }

        return _array;
    }

    private DebugSearchable[] GetSceneArray()
    {
        DebugSearchable[] _array = new DebugSearchable[SceneNames.instance.scenes.Length];

        for (int i = 0; i < _array.Length; i++)
        {
            _array[i] = new DebugSearchScene(SceneNames.instance.scenes[i]);
        }

        return _array;
    }

    private DebugSearchable[] GetItemArray()
    {
        DebugSearchable[] _array = new DebugSearchable[_catalog.Items.Count];

        for (int i = 0; i < _catalog.Items.Count; i++)
        {
            _array[i] = new DebugSearchItem(_catalog.Items[i]);
        }

        return _array;
    }

    private DebugSearchable[] GetAbilityArray()
    {
        DebugSearchable[] _array = new DebugSearchable[_catalog.Abilities.Count];

        for (int i = 0; i < _catalog.Abilities.Count; i++)
        {
            _array[i] = new DebugSearchAbility(_catalog.Abilities[i]);
        }

        return _array;
    }

    public void UpdateSearch(string _search)
    {
        CurrentSearch = _search;

        choices.Clear();

        for(int i = 0; i < searchables.Length; i++)
        {
            // An empty search matches every entry, since every string contains the empty string.
            if (searchables[i].Name.ToLower().Contains(_search.ToLower()))
            {
                choices.Add(i);
            }
        }

        for(int i = 0; i < optionButtons.Length; i++)
        {
            if (choices.Count > i)
            {
                searchables[choices[i]].ChangeButtonDisplay(optionButtons[i]);
            }
            else
            {
                // Buttons beyond the match count are blanked but stay clickable; OnClick ignores
                // them.
                optionButtons[i].GetComponentInChildren<Text>().text = "";
            }
        }
    }

    public void OnClick(int num)
    {
        if(choices.Count <= num)
        {
            return;
        }

        searchables[choices[num]].DoRelevantAction();

        // Refreshing afterwards shows changed values, such as a counter that was just incremented.
        UpdateSearch(CurrentSearch);
    }
}


public abstract class DebugSearchable
{
    public string Name;
    public abstract void DoRelevantAction();
    public abstract void ChangeButtonDisplay(Button _button);
}

public class DebugSearchCounter : DebugSearchable
{
    public CounterData Counter;

    public DebugSearchCounter(CounterData _counter)
    {
        Counter = _counter;
        Name = _counter.name;
    }   

    /// <summary>
    /// If Increment leaves the value unchanged, the counter is set to MinValue, so repeated clicks
    /// wrap around instead of sticking.
    /// </summary>
    public override void DoRelevantAction()
    {
        int lastValue = Counter.GetValue();
        Counter.Increment();
        if(lastValue == Counter.GetValue())
        {
            Counter.Set(Counter.MinValue);
        }
    }
    public override void ChangeButtonDisplay(Button _button)
    {
        // The label reads the live value from the counter manager, so it follows the current game
        // state.
        _button.GetComponentInChildren<Text>().text = "Counter : " + Name + ": " + GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(Counter);
    }
}

public class DebugSearchScene : DebugSearchable
{
    public DebugSearchScene(string _sceneName)
    {
        Name = _sceneName;
    }
    public override void DoRelevantAction()
    {
        GameManager.instance.ChangeScene(Name, false);
    }
    public override void ChangeButtonDisplay(Button _button)
    {
        _button.GetComponentInChildren<Text>().text = "Scene : " + Name;
    }
}

public class DebugSearchItem : DebugSearchable
{
    ItemData Item;

    public DebugSearchItem(ItemData _item)
    {
        Name = _item.name;
        Item = _item;
    }
    public override void DoRelevantAction()
    {
        GameManager.instance.AddItems(new ItemData[] { Item });
    }
    public override void ChangeButtonDisplay(Button _button)
    {
        _button.GetComponentInChildren<Text>().text = "Item : " + Name;
    }
}
public class DebugSearchAbility : DebugSearchable
{
    AbilityData Ability;

    public DebugSearchAbility(AbilityData _ability)
    {
        Name = _ability.name;
        Ability = _ability;
    }
    public override void DoRelevantAction()
    {
        GameManager.instance.AddAbilities(new AbilityData[] { Ability });
    }
    public override void ChangeButtonDisplay(Button _button)
    {
        _button.GetComponentInChildren<Text>().text = "Ability : " + Name;
    }
}
}
