using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The infinite-mode end screen: shows the final score and whether it beat the stored high score.
/// </summary>
public class GameOverScreen : MonoBehaviour
{
    public Text scoreText;
    public Text highscoreText;

    public void Activate(GameOverDetail detail)
    {
        scoreText.text = "" + detail.score;
        highscoreText.text = detail.newHighscore ? "New High Score!" : string.Empty;
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
