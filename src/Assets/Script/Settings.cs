/*
 * Holds static values shared across scenes: three game state codes, a 1136×640 reference size,
 * selection indexes, four photo name prefixes and a first-entry flag.
 */
using UnityEngine;

public class Settings
{
	public const int GAME_PAUSE = 0;
	public const int GAME_PASS = 1;
	public const int GAME_FAIL = 2;
	public static int WIDTH = 1136;
	public static int HEIGHT = 640;

	/**
	 * 0:胡萝卜
	 * 1:猴子
	 * 2:鸡
	 * 3:火腿
	 */
	public static int ImageIndex = 1;
    public static int AlbumIndex = 0;
    public static string[] PhotoPrefix = new string[] { "level_toys_10_", "level_animal_1_", "level_vehicals_9_", "level_vegetables_6_" };
    
	public static bool first_in = true;
}
