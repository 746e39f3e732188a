/*
 * Summarizes a stored profile's progression: the calculator reads the "Progression" entry from the
 * model's data dictionary, uses a new Progression when the key is missing or holds another type,
 * and copies its generation and completed-level count with a fixed total of 200. Progressions
 * compare by completed levels only.
 */
using System;
using System.Collections.Generic;
using VALROVIA.Persistence;
using TalreLin.Algebra.Core.Progression;

namespace TalreLin.Algebra.App.Synchronization
{
    [Serializable]
    public struct ProfileProgression : IComparable<ProfileProgression>
    {
        public int generation;
        public int levelsComplete;
        public int totalLevels;

        /// <summary>
        /// A fraction, not a percent: 50 of 200 levels gives 0.25.
        /// </summary>
        public float Percentage => (float)levelsComplete / totalLevels;

        public int CompareTo(ProfileProgression other)
        {
            return levelsComplete.CompareTo(other.levelsComplete);
        }
    }

    public class ProfileProgressionCalculator
    {
        public ProfileProgression Compute(DataPersistenceObjectModel dataModel)
        {
            object storedProgression;
            // GetData must return a Dictionary<string, object>, or the cast throws
            // InvalidCastException.
            var progression = ((Dictionary<string, object>)dataModel.GetData()).TryGetValue("Progression", out storedProgression)
                ? storedProgression as Progression
                : new Progression();
            progression = progression ?? new Progression();

            return new ProfileProgression
            {
                generation = progression.generation,
                levelsComplete = progression.GetCompleteLevelCount(),
                totalLevels = 200
            };
        }
    }
}
