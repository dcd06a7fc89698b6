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
        var levelDifficulties = new LevelDifficultyParameters[array.Count];
   

        var i = 0;
        foreach(var jsonLevel in array)
        {
            var isTraining = jsonLevel.GetField("training").b;
   

            if(isTraining && trainingMode || !trainingMode)
            {                
                var LDP = new LevelDifficultyParameters();

                LDP.PlayerMaxSpeed = jsonLevel.GetField("playerMaxSpeed").f;
                LDP.DistanceBettweenPatterns = jsonLevel.GetField("distanceBetweenPatterns").f;
                LDP.MaxHeightDifferenceBetweenTwoObstacles = jsonLevel.GetField("maxHeightDifference").f;
                LDP.MinHeightDifferenceBetweenTwoObstacles = jsonLevel.GetField("minHeightDifference").f;
                LDP.RandomLevel = jsonLevel.GetField("randomLevel").b;

                var patterns = jsonLevel.GetField("obstacles").list;

                var j = 0;
                var obstacles = new LevelDifficultyParameters.PatternEntry[patterns.Count];
                foreach(var pattern in patterns)
                {
                    var patternEntry = new LevelDifficultyParameters.PatternEntry();

                    patternEntry.NumberOfObstacles = (int)pattern.GetField("amount").f;

                    var patternType = pattern.GetField("type").str;
                    patternEntry.PatternType = LevelDifficultyParameters.GetPatternTypeForString(patternType);   

                    obstacles[j] = patternEntry;
                    j++;
                }

                LDP.LevelDifficultyObstacles = obstacles;


                levelDifficulties[i] = LDP;
                i++;
            }
        }

        return levelDifficulties.Resize(i);
    }
}
