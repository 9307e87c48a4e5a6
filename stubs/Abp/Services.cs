// Stand-in for Volo.Abp.Security (string encryption), Volo.Abp.Timing (clock) and Volo.Abp.Guids.
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Security.Encryption
{
    public interface IStringEncryptionService
    {
        string? Encrypt(string? plainText, string? passPhrase = null);
        string? Decrypt(string? cipherText, string? passPhrase = null);
    }

    // AES-GCM: nonce (12 bytes), tag (16) and cipher text in one Base64 string; a wrong key or a
    // damaged input fails the tag check and throws.
    public class StringEncryptionService(IConfiguration configuration) : IStringEncryptionService, ITransientDependency
    {
        /// <summary>
        /// ABP's service uses AES in CBC mode with a configured salt and IV, so text encrypted here
        /// does not decrypt there, nor the reverse.
        /// </summary>
        public string? Encrypt(string? plainText, string? passPhrase = null)
        {
            if (plainText == null)
            {
                return null;
            }

            var data = Encoding.UTF8.GetBytes(plainText);
            var nonce = RandomNumberGenerator.GetBytes(12);
            var tag = new byte[16];
            var cipher = new byte[data.Length];
            using var aes = new AesGcm(DeriveKey(passPhrase), 16);
            aes.Encrypt(nonce, data, cipher, tag);
            return Convert.ToBase64String([.. nonce, .. tag, .. cipher]);
        }

        public string? Decrypt(string? cipherText, string? passPhrase = null)
        {
            if (cipherText == null)
            {
                return null;
            }

            var bytes = Convert.FromBase64String(cipherText);
            var plain = new byte[bytes.Length - 28];
            using var aes = new AesGcm(DeriveKey(passPhrase), 16);
            aes.Decrypt(bytes.AsSpan(0, 12), bytes.AsSpan(28), bytes.AsSpan(12, 16), plain);
            return Encoding.UTF8.GetString(plain);
        }

        private byte[] DeriveKey(string? passPhrase) => Rfc2898DeriveBytes.Pbkdf2(
            passPhrase ?? configuration["StringEncryption:DefaultPassPhrase"]!,
            "StringEncryption"u8.ToArray(), 10_000, HashAlgorithmName.SHA256, 32);
    }
}

namespace Volo.Abp.Timing
{
    public interface IClock
    {
        DateTime Now { get; }
    }

    public class Clock : IClock, ISingletonDependency
    {
        /// <summary>
        /// ABP's clock gives UTC only when AbpClockOptions.Kind is Utc, and local time otherwise.
        /// </summary>
        public DateTime Now => DateTime.UtcNow;
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    // Version 7 Guids start with the time, so new keys sort after older ones.
    public class SequentialGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create() => Guid.CreateVersion7();
    }
}
