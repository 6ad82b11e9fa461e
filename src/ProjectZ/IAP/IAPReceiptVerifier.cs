namespace Cynora.ProjectZ.IAP
{
    using Cynora.IAP;
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Checks a purchase's receipt (the store's signed purchase data) against the app's licence
    /// key before anything is credited. A licence key that is not a public key, or a receipt that
    /// is missing or not signed with it, fails the check.
    /// </summary>
    public class IAPReceiptVerifier
    {
        private IAPTransaction transaction;

        public static IAPReceiptVerifier BuildVerifier(IAPTransaction transaction)
        {
            return new IAPReceiptVerifier { transaction = transaction };
        }

        public void StartVerification(Action<bool> onVerified)
        {
            onVerified(IsSignedWithLicenseKey(transaction.Receipt, transaction.ReceiptSignature));
        }

        private static bool IsSignedWithLicenseKey(string receipt, string signature)
        {
            try
            {
                using (RSA key = RSA.Create())
                {
                    key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(AndroidKeys.LicenseKey), out _);
                    return !string.IsNullOrEmpty(receipt) && !string.IsNullOrEmpty(signature)
                        && key.VerifyData(Encoding.UTF8.GetBytes(receipt), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                Debug.LogWarning("Purchase receipt not verified: " + e.Message);
                return false;
            }
        }
    }
}
