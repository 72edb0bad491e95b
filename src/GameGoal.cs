/*
 * Level goals that watch a GridMap. GameGoal holds the shared settings and the map reference, and
 * GoalRemove compares the map's count for its target with the number required.
 */
using UnityEngine;

public abstract class GameGoal {
	public GoalType m_type;
	public bool     m_main;
	public string   m_id;
	public bool     m_used;

	protected GridMap m_map;

	protected GameGoal() {
	}

	public void SetGridMap( GridMap map ) {
		m_map = map;
	}

	public abstract string GetName();
	public abstract string GetNumText();
	public abstract int GetNum();

	public abstract void DoCheck ();
	public abstract bool IsOK ();
}

public class GoalRemove : GameGoal {
	public string m_target;
	public int    m_number;

	public int    m_done;	// complete

	public GoalRemove() {
	}

	public override string GetName() {
		return m_target;
	}

	/// <summary>
	/// Shows how many remain: 0 or less gives "OK", over 999 gives "???", 100 to 999 gives the bare
	/// number, and anything below 100 gets a '*' prefix, so 5 left shows "*5".
	/// </summary>
	public override string GetNumText() {
		int n = m_number - m_done;

		if (n <= 0) {
			return "OK";
		}
		if (n > 999) {
			return "???";
		}
		if (n > 99) {
			return n.ToString ();
		}
		return "*" + n;
	}

	public override int GetNum() {
		int n = m_number - m_done;
		if (n < 0) n = 0;
		return n;
	}

	/// <summary>
	/// Once the count is reached, m_used stops any further checks, so the GOAL.&lt;id&gt; action is
	/// sent to the map only once and m_done stays frozen from then on.
	/// </summary>
	public override void DoCheck() {
		if (m_used) {
			return;
		}

		m_done = m_map.GetTargetCount (m_target);
		if (m_done >= m_number) {
			Debug.Log( "[GOAL." + m_id + "] " + m_target + "x" + m_number + " is READY" );
			m_used = true;
			m_map.DoAction( "GOAL." + m_id );
		}
	}

	public override bool IsOK() {
		return (m_done >= m_number);
	}
}
