/*
 * Builds one chapter's settings from an already parsed JSON map. The static builder makes an empty
 * instance through the private constructor and fills its public fields from the map's keys. It
 * also keeps a re-serialized copy of the whole map in a private field.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Levels
{
    public class ChapterPrototype
    {
        public int id;
        public string file;
        public string name = "";
        public string backgroundImage = "";
        public int starMax;
        public int starsToUnlock;

        private string text;

        private ChapterPrototype() {}

        public static ChapterPrototype BuildFromJson(IDictionary<string, object> _ChapterData)
        {
            ChapterPrototype prototype = new ChapterPrototype();
            prototype.SetDataFromJson(_ChapterData);

            return prototype;
        }

        private void SetDataFromJson(IDictionary<string, object> _ChapterData)
        {
            text = Json.Serialize(_ChapterData);
            // chapterId must be a string to parse, and the star counts must already be boxed ints.
            // A key that is absent, or a value of another runtime type, makes the lookup, cast or
            // parse fail.
            id = int.Parse((string)_ChapterData["chapterId"]);
            backgroundImage = (string)_ChapterData["backgroundImage"];
            starMax = (int)_ChapterData["nbMaxStars"];
            starsToUnlock = (int)_ChapterData["nbStarsToUnlock"];
            file = (string)_ChapterData["file"];
            // name is the only optional key; without it the field stays an empty string.
            if (_ChapterData.ContainsKey("name")) {
                name = (string) _ChapterData["name"];
            }
        }
    }
}
