/*
 * Splits a packed home id into parts: the low 16 bits are houseNumber, the next 12 streetId, the
 * next 10 cityId, the next 10 DBId.
 */
using UnityEngine;

public class HomeIdInfo
{
	public int  DBId = 0;
	public int cityId = 0;
	public int streetId = 0; 
	public int houseNumber = 0;
	public ulong homeId = 0;
	public void Init(ulong homeId)
	{
		this.homeId = homeId;

		houseNumber = (int)(homeId & 0xFFFF);
		homeId >>= 16;

		streetId = (int)(homeId & 0xFFF);
		homeId >>= 12;

		cityId = (int)(homeId & 0x3FF);
		homeId >>= 10;

		DBId = (int)(homeId & 0x3FF);
	}
}
