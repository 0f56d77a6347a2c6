// Stand-in for Unity.Services.Authentication (Unity Gaming Services anonymous sign-in); not the real product.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Authentication
{
    public interface IAuthenticationService
    {
        event System.Action SignedIn;
        string PlayerId { get; }
        Task SignInAnonymouslyAsync(SignInOptions options = null);
    }

    public class SignInOptions
    {
    }

    public static class AuthenticationService
    {
        public static IAuthenticationService Instance { get; internal set; } = new AnonymousAuthenticationService();

        // Nobody signed in: a new copy of the game (or another player at this computer) has a sign-in service of its own.
        public static void Reset() => Instance = new AnonymousAuthenticationService();
    }

    internal class AnonymousAuthenticationService : IAuthenticationService
    {
        public event System.Action SignedIn;
        public string PlayerId { get; private set; }

        public async Task SignInAnonymouslyAsync(SignInOptions options = null)
        {
            await Task.Yield();
            PlayerId = Guid.NewGuid().ToString("N");
            SignedIn?.Invoke();
        }
    }
}
