/*
 * Actions tied to a GridMap and fired by DoCheck with a trigger name. ActionView hands its view to
 * the map when the trigger equals its m_when and its type is view.
 */
using UnityEngine;

public abstract class ValvanixAction {
	public ActionType m_type;
	public string m_when;
	public View m_view;

	protected GridMap m_map;

	protected ValvanixAction() {
	}

	public void SetGridMap( GridMap map ) {
		m_map = map;
	}

	public abstract void DoCheck( string when );
}

public class ActionView : ValvanixAction {
	public ActionView() {
	}

	public override void DoCheck( string when ) {
		if (m_when == when && m_type == ActionType.view) {
			m_map.SetViewAction (m_view);
		}
	}
}
