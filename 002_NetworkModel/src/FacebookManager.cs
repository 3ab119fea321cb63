/*
 * Exposes a static instance and lifecycle, activation and transaction methods whose bodies are all
 * empty.
 */
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
    public static FacebookManager instance { get; private set; }
    
    void Awake() {
    }
    
    public void ActivateApp() {
    }
    
    void OnApplicationPause(bool pauseStatus) {
    }
    
    void OnEnable() {
    }
    
    void OnDisable() {
    }

    public void NotifyTransaction(string productId, float price, string currency) {
    }
}
