/*
 * Builds ValvanixAction objects from key=value text lines. Init resets the parsed fields and
 * creates the view parser, so it must run before ParseLine, which is fed one line at a time.
 * CreateAction then turns the collected settings into an action bound to a GridMap. Only TYPE=VIEW
 * yields an action; any other type makes CreateAction return null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionParse {
	private ActionType m_type;
	private string m_when;

	private ViewParse m_viewParse;

	public ValvanixAction CreateAction(GridMap map) {
		ValvanixAction act = null;

		switch( m_type ) {
		case ActionType.view:
			act = new ActionView();
			break;
		}
		if( act!=null ) {
			act.SetGridMap( map );
			act.m_type = m_type;
			act.m_when = m_when;

			act.m_view = m_viewParse.CreateView( map );
		}

		return act;
	}

	// --- Parse ---
	public void Init() {
		m_type = ActionType.unknown;
		m_when = null;

		if (m_viewParse == null) {
			m_viewParse = new ViewParse();
		}
		m_viewParse.Init();
	}

	public void ParseLine( string line ) {
		int pos = line.IndexOf ('=');
		// A line with no '=', or one that starts with '=', is logged as a data error and ignored.
		if (pos > 0) {
			// Uppercasing the whole line lets keys match in any case, but it also means WHEN
			// values and lines passed on to the view parser arrive uppercased.
			line = line.ToUpper();
			string head = line.Remove (pos);
			string tail = line.Remove (0, pos + 1);
			head = head.Trim ();
			tail = tail.Trim ();
			switch(head) {
			case "WHEN":
				ParseWHEN( tail );
				break;
			case "TYPE":
				ParseTYPE( tail );
				break;
			default:
				// Keys other than WHEN and TYPE reach the view parser only after TYPE=VIEW has
				// been read, so TYPE has to come before them.
				switch( m_type ) {
				case ActionType.view:
					m_viewParse.ParseLine( line );
					break;
				default:
					Debug.Log( ValvanixGlobal.debug_line + "[ACTION] DATA ERROR : " + line );
					break;
				}
				break;
			}
		}else{
			Debug.Log( ValvanixGlobal.debug_line + "[ACTION] DATA ERROR : " + line );
		}
	}

	private void ParseWHEN( string param ) {
		m_when = param;
	}

	private void ParseTYPE( string param ) {
		switch( param ) {
		case "VIEW":
			m_type = ActionType.view;
			break;

		default:
			Debug.Log( ValvanixGlobal.debug_line + "[ACTION] TYPE ERROR : '" + param + "'" );
			break;
		}
	}
}
