/*
 * Init stores a ride player record, a ride config and an NPC and sets isCount to true, but Update
 * does nothing with them.
 */
using UnityEngine;
using Guild;
using Database;
using PelnoTra;

public class GuildFacilitiesCountDown : MonoBehaviour {
	private Cfgride cfgRide = null;

	private RideRoleInfo rr = null;

	private Npc setNpc = null;

	private bool isCount = false;

	public void Init(RideRoleInfo r,Cfgride cfg,Npc npc) {
		
		cfgRide = cfg;
		rr = r;
		setNpc = npc;
		isCount = true;
	}

	// Update is called once per frame
	void Update() {
	}
}
