/*
 * Collects goal settings from text lines and builds a GameGoal from them. Init clears the fields,
 * and ParseLine is then fed each line. CreateGoal returns a GoalRemove bound to the map, or null
 * when no REMOVE type was read.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalParse {
	private GoalType m_type;
	private bool     m_main;

	private string m_id;
	private string m_target;
	private int    m_number;

	public GameGoal CreateGoal(GridMap map) {
		GameGoal goal = null;

		switch( m_type ) {
		case GoalType.remove:
			goal = new GoalRemove() {
				m_target = m_target,
				m_number = m_number,
			};
			break;
		}
		if( goal!=null ) {
			goal.SetGridMap( map );
			goal.m_type = m_type;
			goal.m_main = m_main;
			goal.m_id = m_id;
		}

		return goal;
	}

	// --- Parse ---
	public void Init() {
		m_type = GoalType.unknown;
		m_main = false;
		m_target = null;
		m_number = 0;

		m_id = null;
	}

	public void ParseLine( string line ) {
		int pos = line.IndexOf ('=');
		if (pos > 0) {
			// Keys and values are uppercased, so IDs and targets are stored in upper case.
			line = line.ToUpper();
			string head = line.Remove (pos);
			string tail = line.Remove (0, pos + 1);
			head = head.Trim ();
			tail = tail.Trim ();
			switch(head) {
			case "TYPE":
				ParseTYPE( tail );
				break;
			case "TARGET":
				ParseTARGET( tail );
				break;
			case "ID":
				ParseID( tail );
				break;
			default:
				Debug.Log( ValvanixGlobal.debug_line + "[GOAL] DATA ERROR : " + line );
				break;
			}
		}else{
			// Lines without '=' are treated as flags. Only MAIN is recognised, and it marks the
			// goal as main.
			line = line.Trim();
			line = line.ToUpper();
			switch(line) {
			case "MAIN":
				m_main = true;
				break;
			default:
				Debug.Log( ValvanixGlobal.debug_line + "[GOAL] DATA ERROR : " + line );
				break;
			}
		}
	}

	private void ParseTYPE( string param ) {
		switch( param ) {
		case "REMOVE":
			m_type = GoalType.remove;
			break;

		default:
			Debug.Log( ValvanixGlobal.debug_line + "[GOAL] TYPE ERROR : '" + param + "'" );
			break;
		}
	}

	private void ParseTARGET( string param ) {
		// Parses "name,count"; for example "RED, 5" gives target RED and number 5, since TryParse
		// accepts the surrounding spaces. With no comma nothing is stored. With three or more
		// fields the target is kept, the number stays 1 and an error is logged. A failed number
		// parse leaves m_number at 0, because TryParse zeroes its output.
		string[] arr = param.Split (',');
		int fieldCount = arr.Length;

		if (fieldCount > 1) {
			m_target = arr [0].Trim ();
			m_number = 1;
			if (fieldCount == 2) {
				if (!int.TryParse (arr [1], out m_number)) {
					Debug.Log( ValvanixGlobal.debug_line + "NUMBER ERROR"  );
				}
			} else if (fieldCount > 2) {
				Debug.Log( ValvanixGlobal.debug_line + "FORMAT ERROR, USE 'TARGET=XXXX,n'"  );
			}
		}
	}

	private void ParseID( string line ) {
		m_id = line;
	}
}
