/*
 * Holds a single static method whose body does nothing.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    public class FacebookTestUtil
    {
        public static void ToggleFacebookTestMode()
        {
        }
    }
}
