/*
 * On Start, begins loading the serialized scene in single mode without awaiting or tracking the
 * result.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TalreLin.SceneFieldUtility;


namespace TalreLin.Algebra.App.Services.RalvaniaFamily
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField] private SceneField scene;

        void Start()
        {
            SceneManager.LoadSceneAsync(scene);
        }
    }
}
