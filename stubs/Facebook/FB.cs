// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once and signs in a local user when asked; /me answers that user.
namespace Facebook.Unity
{
	public enum HttpMethod { GET }

	public interface IGraphResult
	{
		string RawResult { get; }
	}

	class GraphResult : IGraphResult
	{
		public string RawResult { get; set; }
	}

	public interface ILoginResult
	{
	}

	class LoginResult : ILoginResult
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		public const string LocalUserId = "local-user";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(System.Action onInitComplete)
		{
			IsInitialized = true;
			// A sign-in of an earlier run (FACEBOOK_LOGIN=1) comes back, as the SDK keeps its token.
			if (System.Environment.GetEnvironmentVariable("FACEBOOK_LOGIN") == "1")
				LogInWithReadPermissions();
			onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		// The sign-in a player would make: the local user is logged in, whatever the permissions.
		public static void LogInWithReadPermissions(System.Collections.Generic.IEnumerable<string> permissions = null, System.Action<ILoginResult> callback = null)
		{
			AccessToken.CurrentAccessToken = new AccessToken { UserId = LocalUserId };
			if (callback != null)
				callback(new LoginResult());
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, System.Action<IGraphResult> callback)
		{
			callback(new GraphResult { RawResult = "{\"id\":\"" + LocalUserId + "\",\"first_name\":\"Local\",\"last_name\":\"User\",\"picture\":{\"data\":{\"url\":\"\",\"is_silhouette\":true}}}" });
		}
	}
}
