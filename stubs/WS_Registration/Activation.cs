// Stand-in for the client of the maker's licence web service, which can't be had here: it refuses
// every registration code and answers that every trial is over.
namespace Garvorix.WebParts.TargetAndObjectives.WS_Registration
{
    public class Activation
    {
        public bool Validate(string regCode, string productCode, string hostName)
        {
            return false;
        }

        public bool IsExpired(string hostName, string productCode, string ticks, out string getTicks)
        {
            getTicks = string.Empty;
            return true;
        }
    }
}
