using UnityEngine;

// What the Unity player knows of a built game before it runs: the layer names, the scenes and the
// resources that the code loads by path.
public static class Setup
{
	public static void Register()
	{
		string[] layers = { "Player", "PlayerAttack", "Enemy", "EnemyAttack", "Rail" };
		for (int i = 0; i < layers.Length; i++) Host.SetLayer(8 + i, layers[i]);
		Host.AddScene("Title", TitleScene.Build);
		Host.AddScene("Game", GameScene.Build);
		Shared.Register();
		GamePrefabs.Register();
	}
}
