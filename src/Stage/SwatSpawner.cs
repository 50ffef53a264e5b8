using UnityEngine;

// on the spawners: while a game runs, each time GameManager.CallSwat() answers true, a wave of cops from enemyCars
// comes along the player's track from behind, out of its sight, in a column, and chases as every cop does
public class SwatSpawner : MonoBehaviour {
	public int waveSize = 3;
	public float spawnDistance = 50f;
	public float spacing = 10f;

	void Update () {
		GameManager gm = GameManager.Instance;
		if (gm == null || !gm.isGameStarted() || gm.isGameOver() || !gm.CallSwat()) { return; }
		gm.ScheduleNextSwat();

		Transform player = gm.getPlayerTransform();
		for (int i = 0; i < waveSize; i++) {
			Vector3 pos = player.position - player.forward * (spawnDistance + i * spacing);
			pos.y = 0f;
			Instantiate(gm.enemyCars[Random.Range(0, gm.enemyCars.Length)], pos, Quaternion.LookRotation(player.position - pos));
		}
		MyDebug.Log("<color=#FF0000FF>SWAT wave:</color> " + waveSize + " cops");
	}
}
