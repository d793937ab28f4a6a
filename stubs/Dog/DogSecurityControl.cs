// Stand-in for Solradex.Public.Dog.DogSecurityControl, the hardware-dongle check 053's
// SecurityHelper.InitDog calls (not in the repo). This machine has no
// dongle, so ExistDog() is false and CanLogon(productId) is false.
namespace Solradex.Public.Dog
{
    public static class DogSecurityControl
    {
        public static bool ExistDog()
        {
            return false;
        }

        public static bool CanLogon(string productId)
        {
            return false;
        }
    }
}
