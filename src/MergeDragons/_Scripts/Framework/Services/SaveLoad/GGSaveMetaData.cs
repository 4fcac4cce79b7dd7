/*
 * A plain data holder for a save's date, star count, dragon power, app version and friend tag,
 * with a ToString for logging.
 */
using System;

namespace BrataRen.MergeDragons
{
    public class GGSaveMetaData {
        public DateTime date;
        public int stars;
        public int dragonPower;
        public string appVersion;
        public string friendTag;

        public override string ToString()
        {
            return $"[GGSaveMetaData: date={date}, stars={stars}, dragonPower={dragonPower}, appVersion={appVersion}]";
        }
    }
}
