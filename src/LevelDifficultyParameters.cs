/*
 * Describes a difficulty level as a serializable set of settings: an ordered array of pattern
 * entries, each pairing a PatternType with a number of obstacles, plus values for spacing between
 * patterns, obstacle height differences, player speed and randomness. GetPatternTypeForString
 * turns a pattern name into its PatternType.
 */
using System;

[Serializable]
public class LevelDifficultyParameters
{
	public enum PatternType {
		/// <summary>
		/// The result GetPatternTypeForString gives for any name it does not recognise.
		/// </summary>
		None,
		Top,
		Bottom,
		Double,
		DoubleBreakable,
		BottomTop,
		TopRandom,
		BottomRandom,
		ChainDouble,
		ChainDoubleBreakable,
		Stairs,
		StairsFallDashJump,
		StableTop,
		StableBottom,
		StableCenter,
		DashJumpDashBreakable,
		FallDashJump,
		FallingDashes,
		EasyUnregular,
		MediumUnregular,
		HardUnregular
	}

	[Serializable]
	public class PatternEntry  {
		public int NumberOfObstacles;
		public PatternType PatternType;
	}

	public PatternEntry[] LevelDifficultyObstacles;

	/// <summary>
	/// These initializers are only defaults; values serialized into a Unity asset or scene replace
	/// them when loaded.
	/// </summary>
	public float PlayerMaxSpeed = 8;

	public float DistanceBettweenPatterns = 10;

	public float MaxHeightDifferenceBetweenTwoObstacles = 3;

	public float MinHeightDifferenceBetweenTwoObstacles = 1;

	public bool RandomLevel = true;

	public bool FirstTop;

	/// <summary>
	/// Compares names exactly and case-sensitively, one branch per name, and each accepted name is
	/// spelled like its enum member. Anything else, including "None" or "bottom", returns None, and
	/// a null name throws a NullReferenceException. A new PatternType needs its own branch here, or
	/// its name maps to None.
	/// </summary>
	public static PatternType GetPatternTypeForString (string patternName)
	{
		if (patternName.Equals ("Bottom")) {
			return PatternType.Bottom;
		}

		if (patternName.Equals ("BottomRandom")) {
			return PatternType.BottomRandom;
		}

		if (patternName.Equals ("BottomTop")) {
			return PatternType.BottomTop;
		}

		if (patternName.Equals ("ChainDouble")) {
			return PatternType.ChainDouble;
		}

		if (patternName.Equals ("ChainDoubleBreakable")) {
			return PatternType.ChainDoubleBreakable;
		}

		if (patternName.Equals ("Double")) {
			return PatternType.Double;
		}

		if (patternName.Equals ("DoubleBreakable")) {
			return PatternType.DoubleBreakable;
		}

		if (patternName.Equals ("Stairs")) {
			return PatternType.Stairs;
		}

		if (patternName.Equals ("StairsFallDashJump")) {
			return PatternType.StairsFallDashJump;
		}

		if (patternName.Equals ("Top")) {
			return PatternType.Top;
		}

		if (patternName.Equals ("TopRandom")) {
			return PatternType.TopRandom;
		}

		if (patternName.Equals ("StableTop")) {
			return PatternType.StableTop;
		}

		if (patternName.Equals ("StableBottom")) {
			return PatternType.StableBottom;
		}

		if (patternName.Equals ("StableCenter")) {
			return PatternType.StableCenter;
		}

		if (patternName.Equals ("DashJumpDashBreakable")) {
			return PatternType.DashJumpDashBreakable;
		}

		if (patternName.Equals ("FallDashJump")) {
			return PatternType.FallDashJump;
		}

		if (patternName.Equals ("FallingDashes")) {
			return PatternType.FallingDashes;
		}

		if (patternName.Equals ("EasyUnregular")) {
			return PatternType.EasyUnregular;
		}

		if (patternName.Equals ("MediumUnregular")) {
			return PatternType.MediumUnregular;
		}

		if (patternName.Equals ("HardUnregular")) {
			return PatternType.HardUnregular;
		}


		return PatternType.None;
	}
}
