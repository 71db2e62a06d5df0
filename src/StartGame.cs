using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Game()
    {
        // Loads the scene at build index 1, so scene order in the build settings decides what
        // opens.
        SceneManager.LoadScene(1);
    }
}
