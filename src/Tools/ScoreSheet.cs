/*
 * Keeps a high-score table for each of four challenges, plus a list of reference title thresholds
 * per challenge, and turns both into display text. AddScore classifies a new score against the
 * current table, appends it, then sorts descending and trims to maxScore entries, so each table
 * stays highest-first. Titles come from the reference lists, which InitGodValues fills and
 * reverses to highest-first; GetTitleFromScore and GetTitleList depend on that order. Save and
 * Load pass only public fields through XmlSerializer, so the private reference lists are rebuilt
 * by InitGodValues after each Load rather than read from the file.
 */
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using Peldaro.Levels;

namespace Peldaro.Tools
{
    public class ScoreSheet
    {
        public enum ChallengeType
        {
            ChallengeCloud,
            ChallengeEye,
            ChallengeShadower,
            ChallengeWarz
        }
        public enum LatestScoreType
        {
            NoRecord,
            TopScore,
            InTop5
        }

        /// <summary>
        /// One table row, with time kept as separate hour, minute and second fields. Reference
        /// entries store a threshold in Score, a title in Name and -1 in Multiplier.
        /// </summary>
        public struct ScoreInfo
        {
            public float Score;
            public int Multiplier;
            public int timerHour;
            public int timerMins;
            public int timerSec;
            public string Name;
        }

        public class ScoreComparer : IComparer<ScoreInfo>
        {
            /// <summary>
            /// Orders by descending Score: a lower sc1 returns 1 and sorts after sc2, so scores 300
            /// and 500 sort as 500, 300. Equal scores compare as 0, and List.Sort may then leave
            /// them in either order.
            /// </summary>
            public int Compare(ScoreInfo sc1, ScoreInfo sc2)
            {
                if (sc1.Score < sc2.Score) { return 1; }
                if (sc1.Score == sc2.Score) { return 0; }
                return -1;
            }
        }

        /// <summary>
        /// These thresholds set the star ranks and also serve as the Score of each reference title
        /// entry.
        /// </summary>
        const float scoreRefVeryLow = 10000;
        const float scoreRefLow = 20000;
        const float scoreRefMedium = 50000;
        const float scoreRefHigh = 100000;
        const float scoreRefVeryHigh = 200000;

        /// <summary>
        /// Number of rows shown and kept per table. The constructor sets it to 5, but as a public
        /// field it is also saved and restored by the serializer.
        /// </summary>
        public int maxScore;
        public List<ScoreInfo> ScoreChallengeCloud;
        public List<ScoreInfo> ScoreChallengeEye;
        public List<ScoreInfo> ScoreChallengeShadower;
        public List<ScoreInfo> ScoreChallengeWar;

        /// <summary>
        /// These are private, so XmlSerializer neither writes nor reads them; they stay empty until
        /// InitGodValues runs.
        /// </summary>
        List<ScoreInfo> ScoreRefChallengeCloud;
        List<ScoreInfo> ScoreRefChallengeEye;
        List<ScoreInfo> ScoreRefChallengeShadower;
        List<ScoreInfo> ScoreRefChallengeWar;

        ScoreComparer scoreComparer;

        /// <summary>
        /// These describe only the most recent AddScore call.
        /// </summary>
        public float latestScore;
        public LatestScoreType latestScoreType;

        public ScoreSheet()
        {
            maxScore = 5;
            ScoreChallengeCloud = new List<ScoreInfo>();
            ScoreChallengeEye = new List<ScoreInfo>();
            ScoreChallengeShadower = new List<ScoreInfo>();
            ScoreChallengeWar = new List<ScoreInfo>();
            scoreComparer = new ScoreComparer();

            ScoreRefChallengeCloud = new List<ScoreInfo>();
            ScoreRefChallengeEye = new List<ScoreInfo>();
            ScoreRefChallengeShadower = new List<ScoreInfo>();
            ScoreRefChallengeWar = new List<ScoreInfo>();

        }

        public string GetHighScoreDislayText(ChallengeType challengeType)
        {

            List<ScoreInfo> scoreList = GetScoreListFromChallenge(challengeType);
            string output = "Score for " + GetChallengeName(challengeType) + "\n";

            // Always emits maxScore rows, and rows past the table's end are shown as placeholders.
            // A time of 1 h 5 min 7 s renders as 1'05:07, and with zero hours as 05:07.
            for (int i = 0; i < maxScore; i++)
            {
                if (i < scoreList.Count)
                {
                    string TimerString = "";
                    if (scoreList[i].timerHour > 0)
                    {
                        TimerString += scoreList[i].timerHour + "'";
                    }
                    TimerString += scoreList[i].timerMins.ToString("D2") + ":";
                    TimerString += scoreList[i].timerSec.ToString("D2") + "\n";
                    output += (i + 1) + ". " + GetTitleFromScore(scoreList[i].Score, challengeType) + scoreList[i].Name + " : " + LevelBase.GetDrawableScore(scoreList[i].Score) + " (x" + scoreList[i].Multiplier + ") " +  TimerString;
                }
                else
                {
                    output += (i + 1) + ":  --- \n";
                }
            }

            return output;
        }

        public string GetTitleList(ChallengeType challengeType)
        {
            List<ScoreInfo> scoreListRef = GetScoreRefListFromChallenge(challengeType);
            string output = "Titles for " + GetChallengeName(challengeType) + "\n";
            // With an empty table GetHighScore returns NaN, and any comparison with NaN is false,
            // so every title is shown as hidden.
            float bestScore = GetHighScore(challengeType);
            foreach (ScoreInfo scoreInfo in scoreListRef)
            {
                // Titles strictly below the best score are revealed. A best of 50000 reveals the
                // 10000 and 20000 titles but hides the 50000 one, which then shows only its
                // threshold.
                if (scoreInfo.Score < bestScore)
                {
                    output += scoreInfo.Name + " : " + LevelBase.GetDrawableScore(scoreInfo.Score) + "\n";
                }
                else
                {
                    output += " ????  : " + scoreInfo.Score.ToString("f0") + "\n";
                }
            }
            return output;

        }
        /// <summary>
        /// Based on score refenrece values, get the starts
        /// </summary>
        string GetStarRankingFromScore(float score)
        {
            // Each band includes its lower bound: 25000 is below 50000 but not below 20000 and
            // gets two stars, and 200000 or more gets five.
            if (score < scoreRefVeryLow) { return ""; }
            else if (score < scoreRefLow) { return "* "; }
            else if (score < scoreRefMedium) { return "** "; }
            else if (score < scoreRefHigh) { return "*** "; }
            else if (score < scoreRefVeryHigh) { return "**** "; }
            else { return "***** "; }
        }

        /// <summary>
        /// Based on score refenrece values, get the title
        /// </summary>
        string GetTitleFromScore(float scoreToFind, ChallengeType in_Challenge)
        {
            // Returns the first reference entry with Multiplier -1 whose threshold is strictly
            // below the score. InitGodValues leaves the list highest-first, so that entry is the
            // highest title reached. A score of 60000 matches the 50000 title, while exactly 50000
            // matches only the 20000 one. Below 10000, or before InitGodValues runs, the result is
            // empty.
            List<ScoreInfo> scoreListRef = GetScoreRefListFromChallenge(in_Challenge);
            foreach (ScoreInfo scoreInfo in scoreListRef)
            {
                if ((scoreInfo.Multiplier == -1) &&
                    (scoreInfo.Score < scoreToFind))
                {
                    return scoreInfo.Name + " ";
                }
            }
            return "";
        }

        public float GetHighScore(ChallengeType challengeType)
        {
            // The table is kept sorted descending, so its first entry is the best; NaN marks an
            // empty table.
            List<ScoreInfo> scoreList = GetScoreListFromChallenge(challengeType);
            foreach (ScoreInfo scoreInfo in scoreList)
            {
                return scoreInfo.Score;
            }
            return float.NaN;
        }

        public void AddScore(ChallengeType challengeType, float newScore,TimeSpan timeToScore, int multiplier, string Name)
        {
            ScoreInfo newScoreInfo = new ScoreInfo();
            newScoreInfo.Multiplier = multiplier;
            newScoreInfo.Score = newScore;
            // TimeSpan.Hours excludes whole days, so a time of 25 hours is stored as 1 hour.
            newScoreInfo.timerHour = timeToScore.Hours;
            newScoreInfo.timerMins = timeToScore.Minutes;
            newScoreInfo.timerSec = timeToScore.Seconds;

            newScoreInfo.Name = Name;
            List<ScoreInfo> scoreList = GetScoreListFromChallenge(challengeType);

            // Classification compares against the list before the new entry is added. Ties do not
            // beat an entry. With fewer than maxScore entries, every score is kept, so any score
            // that is not the top one is in the top five.
            latestScore = newScore;
            if (scoreList.Count > 0)
            {
                if (latestScore > scoreList[0].Score)
                {
                    latestScoreType = LatestScoreType.TopScore;
                }
                else if (latestScore > scoreList[scoreList.Count - 1].Score || scoreList.Count < maxScore)
                {
                    latestScoreType = LatestScoreType.InTop5;
                }
                else
                {
                    latestScoreType = LatestScoreType.NoRecord;

                }
            }
            else
            {
                latestScoreType = LatestScoreType.TopScore;

            }
            // The entry is always added, then ProcessScoreList sorts and trims. A NoRecord score
            // below the lowest entry is therefore removed again by the trim.
            scoreList.Add(newScoreInfo);
            ProcessScoreList(scoreList);
        }

        public void AddScoreRef(ChallengeType challengeType, float newScore, TimeSpan timeToScore, int multiplier, string Name)
        {
            ScoreInfo newScoreInfo = new ScoreInfo();
            newScoreInfo.Multiplier = multiplier;
            newScoreInfo.Score = newScore;
            newScoreInfo.timerHour = timeToScore.Hours;
            newScoreInfo.timerMins = timeToScore.Minutes;
            newScoreInfo.timerSec = timeToScore.Seconds;

            newScoreInfo.Name = Name;
            List<ScoreInfo> scoreListRef = GetScoreRefListFromChallenge(challengeType);
            // The entry is appended without sorting or trimming, so the list keeps call order
            // until InitGodValues reverses it.
            scoreListRef.Add(newScoreInfo);
        }
     
        private void ProcessScoreList(List<ScoreInfo> listToProcess)
        {
            listToProcess.Sort(scoreComparer);
            // Removes entries from the end, which after the descending sort holds the lowest
            // scores.
            while (listToProcess.Count > maxScore) { listToProcess.RemoveAt(listToProcess.Count - 1); }
        }

      
        private string GetChallengeName(ChallengeType challengeType)
        {
            // Names are padded with trailing spaces to 15 characters so headers line up. An
            // unlisted value yields null, which concatenates as an empty string.
            switch (challengeType)
            {
                case ChallengeType.ChallengeCloud:
                    {
                        return "Dark Tempest   ";
                    }
                case ChallengeType.ChallengeEye:
                    {

                        return "Gears of Shadow";
                    }
                case ChallengeType.ChallengeShadower:
                    {
                        return "The Ballet     ";
                    }
                case ChallengeType.ChallengeWarz:
                    {
                        return "The War        ";
                    }
            }
            return null;
        }
        private List<ScoreInfo> GetScoreListFromChallenge(ChallengeType challengeType)
        {
            // A value outside the four members returns null. AddScore, GetHighScore and
            // GetHighScoreDislayText then throw when they use the list.
            switch (challengeType)
            {
                case ChallengeType.ChallengeCloud:
                    {
                        return ScoreChallengeCloud;
                    }
                case ChallengeType.ChallengeEye:
                    {
                        return ScoreChallengeEye;
                    }
                case ChallengeType.ChallengeShadower:
                    {
                        return ScoreChallengeShadower;
                    }
                case ChallengeType.ChallengeWarz:
                    {
                        return ScoreChallengeWar;
                    }
            }
            return null;
        }
        private List<ScoreInfo> GetScoreRefListFromChallenge(ChallengeType challengeType)
        {
            // Uses the same mapping as GetScoreListFromChallenge, but for the private reference
            // lists.
            switch (challengeType)
            {
                case ChallengeType.ChallengeCloud:
                    {
                        return ScoreRefChallengeCloud;
                    }
                case ChallengeType.ChallengeEye:
                    {
                        return ScoreRefChallengeEye;
                    }
                case ChallengeType.ChallengeShadower:
                    {
                        return ScoreRefChallengeShadower;
                    }
                case ChallengeType.ChallengeWarz:
                    {
                        return ScoreRefChallengeWar;
                    }
            }
            return null;
        }

        public static ScoreSheet Load(string filename)
        {
            // This throws if the file is missing. The serializer runs the parameterless
            // constructor first, so fields absent from the file keep their constructor values.
            // The file is closed even when a corrupt file makes Deserialize throw.
            ScoreSheet myScores;
            using (Stream fileStream = File.OpenRead(filename))
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(ScoreSheet));
                myScores = (ScoreSheet)mySerializer.Deserialize(fileStream);
            }
            // The reference lists are private and absent from the file, so they are rebuilt here
            // after deserialization.
            myScores.InitGodValues();

            return myScores;
        }

        public void Save(string filename)
        {
            // File.Create overwrites an existing file. Only public fields are written: maxScore,
            // the four score tables, latestScore and latestScoreType.
            Stream fileStream = File.Create(filename);
            XmlSerializer mySerializer = new XmlSerializer(typeof(ScoreSheet));
            mySerializer.Serialize(fileStream, this);
            fileStream.Close();
        }
        
        /// <summary>
        /// Adds five thresholds per challenge in ascending order, all with Multiplier -1, then
        /// reverses each list so it runs highest-first as GetTitleFromScore expects. Each call
        /// appends a further twenty entries without clearing the lists.
        /// </summary>
        public void InitGodValues()
        {
            AddScoreRef(ChallengeType.ChallengeEye,scoreRefVeryLow, TimeSpan.FromSeconds(0), -1, "Peepe");
            AddScoreRef(ChallengeType.ChallengeEye,scoreRefLow, TimeSpan.FromSeconds(0), -1, "Swissy");
            AddScoreRef(ChallengeType.ChallengeEye,scoreRefMedium, TimeSpan.FromSeconds(0), -1, "Clockworker");
            AddScoreRef(ChallengeType.ChallengeEye,scoreRefHigh, TimeSpan.FromSeconds(0), -1, "Sylar Elite");
            AddScoreRef(ChallengeType.ChallengeEye,scoreRefVeryHigh, TimeSpan.FromSeconds(0), -1, "Gears Pwner");

            AddScoreRef(ChallengeType.ChallengeCloud, scoreRefVeryLow, TimeSpan.FromSeconds(0), -1, "Rookie");
            AddScoreRef(ChallengeType.ChallengeCloud, scoreRefLow, TimeSpan.FromSeconds(0), -1, "Cloud Crasher");
            AddScoreRef(ChallengeType.ChallengeCloud, scoreRefMedium, TimeSpan.FromSeconds(0), -1, "Aviator");
            AddScoreRef(ChallengeType.ChallengeCloud, scoreRefHigh, TimeSpan.FromSeconds(0), -1, "White Eagle");
            AddScoreRef(ChallengeType.ChallengeCloud, scoreRefVeryHigh, TimeSpan.FromSeconds(0), -1, "Dreamer");

            AddScoreRef(ChallengeType.ChallengeShadower, scoreRefVeryLow, TimeSpan.FromSeconds(0), -1, "Troubadour");
            AddScoreRef(ChallengeType.ChallengeShadower, scoreRefLow, TimeSpan.FromSeconds(0), -1, "Dancer");
            AddScoreRef(ChallengeType.ChallengeShadower, scoreRefMedium, TimeSpan.FromSeconds(0), -1, "Maestro");
            AddScoreRef(ChallengeType.ChallengeShadower, scoreRefHigh, TimeSpan.FromSeconds(0), -1, "Muse");
            AddScoreRef(ChallengeType.ChallengeShadower, scoreRefVeryHigh, TimeSpan.FromSeconds(0), -1, "Virtuoso");

            AddScoreRef(ChallengeType.ChallengeWarz, scoreRefVeryLow, TimeSpan.FromSeconds(0), -1, "Grunt");
            AddScoreRef(ChallengeType.ChallengeWarz, scoreRefLow, TimeSpan.FromSeconds(0), -1, "Warrior");
            AddScoreRef(ChallengeType.ChallengeWarz, scoreRefMedium, TimeSpan.FromSeconds(0), -1, "Champion");
            AddScoreRef(ChallengeType.ChallengeWarz, scoreRefHigh, TimeSpan.FromSeconds(0), -1, "Warlord");
            AddScoreRef(ChallengeType.ChallengeWarz, scoreRefVeryHigh, TimeSpan.FromSeconds(0), -1, "Overlord");

            ScoreRefChallengeCloud.Reverse();
            ScoreRefChallengeEye.Reverse();
            ScoreRefChallengeShadower.Reverse();
            ScoreRefChallengeWar.Reverse();
        }
    }
}
