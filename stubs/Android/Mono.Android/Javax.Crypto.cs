// Stand-in for javax.crypto and javax.crypto.spec (Xamarin.Android binding) on .NET's TripleDES.
using System.Security.Cryptography;
using Java.Security;

namespace Javax.Crypto
{
    public enum CipherMode
    {
        DecryptMode = 2
    }

    /// <summary>
    /// "DESede/CBC/NoPadding" (16- or 24-byte key) and "DES/CBC/NoPadding" (8-byte key) in
    /// DecryptMode. As in Java, each DoFinal works from the IV given to Init. Single DES runs as
    /// TripleDES with K‖K‖K, because .NET's DES refuses weak keys such as the all-zero key.
    /// </summary>
    public sealed class Cipher
    {
        private readonly string _algorithm;
        private ICryptoTransform _transform;

        private Cipher(string algorithm)
        {
            _algorithm = algorithm;
        }

        public static Cipher GetInstance(string transformation, string provider)
        {
            switch (transformation)
            {
                case "DESede/CBC/NoPadding":
                    return new Cipher("DESede");
                case "DES/CBC/NoPadding":
                    return new Cipher("DES");
                default:
                    throw new NoSuchAlgorithmException(transformation);
            }
        }

        public void Init(CipherMode opmode, IKey key, Spec.IvParameterSpec iv)
        {
            byte[] k = key.GetEncoded();
            if (_algorithm == "DES")
                k = [.. k, .. k, .. k];
            TripleDES des = TripleDES.Create();
            des.Mode = System.Security.Cryptography.CipherMode.CBC;
            des.Padding = PaddingMode.None;
            _transform = des.CreateDecryptor(k, iv.GetIV());
        }

        public byte[] DoFinal(byte[] input)
        {
            return DoFinal(input, 0, input.Length);
        }

        public byte[] DoFinal(byte[] input, int inputOffset, int inputLen)
        {
            // TransformFinalBlock leaves the transform at its initial IV, as Java's DoFinal does.
            return _transform.TransformFinalBlock(input, inputOffset, inputLen);
        }
    }
}

namespace Javax.Crypto.Spec
{
    public sealed class SecretKeySpec : IKey
    {
        private readonly byte[] _key;

        public SecretKeySpec(byte[] key, string algorithm)
        {
            _key = (byte[])key.Clone();
        }

        public byte[] GetEncoded()
        {
            return (byte[])_key.Clone();
        }
    }

    public sealed class IvParameterSpec
    {
        private readonly byte[] _iv;

        public IvParameterSpec(byte[] iv)
        {
            _iv = (byte[])iv.Clone();
        }

        public byte[] GetIV()
        {
            return (byte[])_iv.Clone();
        }
    }
}
