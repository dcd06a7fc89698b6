/*
 * Parses a JSON array of level descriptions into LevelDifficultyParameters objects, each with its
 * obstacle patterns, optionally keeping only training levels.
 */
using UnityEngine;

public class JsonUtils
{
    public JsonUtils()
    {
    }

    public static LevelDifficultyParameters[] ParseLevelDifficulty(string jsonInput, bool trainingMode = false)
    {
        var json = new JSONObject(jsonInput);
        var array = json.list;
        // Sized for every entry, then trimmed at the end to the count i actually filled.
        var levelDifficulties = new LevelDifficultyParameters[array.Count];
   

        var i = 0;
        foreach(var jsonLevel in array)
        {
            var isTraining = jsonLevel.GetField("training").b;
   

            // && binds tighter than ||, so outside training mode every level is kept, and in
            // training mode only levels whose training flag is true; with 5 levels, 2 of them
            // training, training mode yields 2 results.
            if(isTraining && trainingMode || !trainingMode)
            {                
                var levelParameters = new LevelDifficultyParameters();

                levelParameters.PlayerMaxSpeed = jsonLevel.GetField("playerMaxSpeed").f;
                levelParameters.DistanceBettweenPatterns = jsonLevel.GetField("distanceBetweenPatterns").f;
                levelParameters.MaxHeightDifferenceBetweenTwoObstacles = jsonLevel.GetField("maxHeightDifference").f;
                levelParameters.MinHeightDifferenceBetweenTwoObstacles = jsonLevel.GetField("minHeightDifference").f;
                levelParameters.RandomLevel = jsonLevel.GetField("randomLevel").b;

                var patterns = jsonLevel.GetField("obstacles").list;

                var j = 0;
                var obstacles = new LevelDifficultyParameters.PatternEntry[patterns.Count];
                foreach(var pattern in patterns)
                {
                    var patternEntry = new LevelDifficultyParameters.PatternEntry();

                    // The amount is read as a number and cast to int, truncating toward zero, so
                    // 3.7 becomes 3.
                    patternEntry.NumberOfObstacles = (int)pattern.GetField("amount").f;

                    var patternType = pattern.GetField("type").str;
                    // The type string is mapped to a pattern type by
                    // LevelDifficultyParameters.GetPatternTypeForString.
                    patternEntry.PatternType = LevelDifficultyParameters.GetPatternTypeForString(patternType);   

                    obstacles[j] = patternEntry;
                    j++;
                }

                levelParameters.LevelDifficultyObstacles = obstacles;


                levelDifficulties[i] = levelParameters;
                i++;
            }
        }

        // When no level matches, i is 0 and Resize returns the untrimmed array, whose entries are
        // all null.
        return levelDifficulties.Resize(i);
    }
}
