/*
 * On start, encrypts a fixed sentence with the Encryption helper and logs the ciphertext and its
 * decryption as a round-trip check.
 */
using IceEngine.Utils;
using UnityEngine;
using System.Security.Cryptography;

public class Test : MonoBehaviour
{
    void Start()
    {
        string encrypted = Encryption.Encrypt("hahaha, I'm Supper Man", "YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_KEY");
        Debug.Log(encrypted);
        Debug.Log(Encryption.Decrypt(encrypted, "YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_KEY"));
    }

    void Update()
    {

    }
}
