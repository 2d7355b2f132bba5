/*
 * Holds one controller input binding: either a KeyCode button or a named axis with an optional
 * negative direction, plus a prefsName string. Which constructor is used decides the kind,
 * recorded in isKeyCode.
 */
using UnityEngine;

public class ControllerControlBinding
{
	public bool isKeyCode;
	/// <summary>
	/// Only the axis constructor sets this, so key bindings always leave it false.
	/// </summary>
	public bool isNegative;
	public KeyCode buttonCode;
	public string axisName;
	public string prefsName;

	// ---------------------------------------------------------------------
	// ControllerControlBinding
	// Constructor
	// ---------------------------------------------------------------------
	public ControllerControlBinding(KeyCode _code, string _prefsName)
	{
		buttonCode = _code;
		prefsName = _prefsName;
		isKeyCode = true;
	}
	
	// ---------------------------------------------------------------------
	// ControllerControlBinding
	// Constructor
	// ---------------------------------------------------------------------
	public ControllerControlBinding(string _axisName, string _prefsName, bool _isNegative = false)
	{
		axisName = _axisName;
		prefsName = _prefsName;
		isKeyCode = false;
		isNegative = _isNegative;
	}
}
