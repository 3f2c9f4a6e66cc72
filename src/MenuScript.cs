/*
 * Menu handlers that record which sides the AI plays, then load the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuScript : MonoBehaviour
{

    public void StartGame(bool humanwhite, bool humanblack)
    {
        GameObject.Find("AIWhois").GetComponent<AIWhoisScript>().isAI[-1] = !humanblack;
        // Keys -1 and 1 are black and white; the stored flag means AI, so it is the inverse of the
        // human choice.
        GameObject.Find("AIWhois").GetComponent<AIWhoisScript>().isAI[1] = !humanwhite;
        SceneManager.LoadScene("SampleScene");
    }
    public void StartGameHH() {
        StartGame(true, true);
    }
    /// <summary>
    /// First letter is white, second black: HA gives white to a human and black to the AI.
    /// </summary>
    public void StartGameHA()
    {
        StartGame(true, false);
    }
    public void StartGameAH()
    {
        StartGame(false, true);
    }
    public void StartGameAA()
    {
        StartGame(false, false);
    }
    public void Exit() {
        Application.Quit();
    }
}
