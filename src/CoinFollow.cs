/*
 * When the coin's tween reaches the player, adds one coin, plays the pickup sound and destroys the
 * coin.
 */
using UnityEngine;

public class CoinFollow : MonoBehaviour
{
    void OnPlayerReached()
    {
        Account.Coins++;
        GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>().PlayPickCoin();
        Destroy(gameObject);
    }
}
