// Stand-in for Unity.Services.Core (Unity Gaming Services); not the real product.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static async Task InitializeAsync()
        {
            await Task.Yield();
        }
    }
}
