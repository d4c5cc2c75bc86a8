/*
 * Maps each OutcomeConnectionType to the identifier string used as knob type ids, filling the map
 * lazily from the IOutcomeConnection implementations that AssemblySearcher finds. The map serves
 * both for matching outputs and for building the add-connection menu.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;

public class OutcomeConnections
{
	private static Dictionary<OutcomeConnectionType, string> _outcomeConnections;
	
	public static string GetOutcomeConnectionID(OutcomeConnectionType connectionType)
	{
		// The map is rebuilt whenever it is null or empty, so an empty scan result means a rescan
		// on every call.
		if (_outcomeConnections == null ||
		    _outcomeConnections.Count == 0)
		{
			GetOutcomeConnections();
		}
		// The Dictionary indexer throws KeyNotFoundException if no implementation reports this
		// type.
		return _outcomeConnections[connectionType];
	}

	public static void ShowOutcomeConnectionMenu(PopupMenu.MenuFunctionData addConnectionFunction, Vector2 mousePos)
	{
		if (_outcomeConnections == null ||
		    _outcomeConnections.Count == 0)
		{
			GetOutcomeConnections();
		}

		GenericMenu menu = new GenericMenu();
		foreach (var connection in _outcomeConnections)
		{
			// The identifier is both the menu label and the payload passed to the callback.
			menu.AddItem(new GUIContent(connection.Value), false, addConnectionFunction, connection.Value);
		}
		menu.ShowRaw(mousePos, 40f);
	}

	private static void GetOutcomeConnections()
	{
		_outcomeConnections = new Dictionary<OutcomeConnectionType, string>();      
		List<IOutcomeConnection> connections = AssemblySearcher.GetInterfaces<IOutcomeConnection>();
		foreach (var connection in connections)
		{
			// Dictionary.Add throws ArgumentException if two implementations report the same
			// connection type.
			_outcomeConnections.Add(connection.GetConnectionType(), connection.Identifier);
		}
	}
}
