// Stand-in for the game-services plugin's cloud-save interfaces (GooglePlayGames.BasicApi), which
// the plugin's UnsupportedAppStateClient implements.
namespace GooglePlayGames.BasicApi
{
    public interface OnStateLoadedListener
    {
        void OnStateLoaded(bool success, int slot, byte[] data);
        void OnStateSaved(bool success, int slot);
    }

    public interface AppStateClient
    {
        void LoadState(int slot, OnStateLoadedListener listener);
        void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
    }
}
