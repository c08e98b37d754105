// Stand-in for Heyzap's HZBannerShowOptions (banner placement options): the position only.
namespace Heyzap
{
    public class HZBannerShowOptions
    {
        public string Position;
    }
}
