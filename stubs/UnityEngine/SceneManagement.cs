// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are builders registered by the caller; not the real Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        private static readonly List<(Scene scene, System.Action build)> Scenes = new List<(Scene, System.Action)>();
        private static Scene active = new Scene("", -1);

        public static void RegisterScene(string name, int buildIndex, System.Action build)
        {
            Scenes.RemoveAll(s => s.scene.name == name || s.scene.buildIndex == buildIndex);
            Scenes.Add((new Scene(name, buildIndex), build));
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => Load(Scenes.FindIndex(s => s.scene.name == sceneName), sceneName);

        public static void LoadScene(int sceneBuildIndex) => Load(Scenes.FindIndex(s => s.scene.buildIndex == sceneBuildIndex), sceneBuildIndex.ToString());

        private static void Load(int index, string requested)
        {
            if (index < 0)
            {
                Debug.LogError("Scene '" + requested + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            PlayerLoop.EnsureContext();
            foreach (GameObject go in Object.FindAllLive<GameObject>().Where(g => g.transform.parent is null && !g.dontDestroyOnLoad))
            {
                // The old roots are destroyed and the new scene is built within this call; Unity
                // finishes LoadScene in the next frame.
                PlayerLoop.DestroyNow(go);
            }
            active = Scenes[index].scene;
            Scenes[index].build();
        }

        internal static void Clear()
        {
            Scenes.Clear();
            active = new Scene("", -1);
        }
    }
}
