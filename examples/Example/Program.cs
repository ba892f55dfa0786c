/*
 * Calls several library helpers in turn and prints each result to the console: the spell of a
 * Chinese string in its full and short form, JSON for an anonymous object, fields parsed from a
 * connection string, and an RSA round trip.
 */
using System;
using Common.Model;
using Common.RSA;
using Common.TypeHelper;

namespace Example
{
    /// <summary>
    /// A few of the library's features, with their results printed.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Console.WriteLine("GetSpell(中国): " + StringHelper.GetSpell("中国"));
            Console.WriteLine("GetSpell(中国, short): " + StringHelper.GetSpell("中国", true));
            Console.WriteLine("Json: " + JsonHelper.Serialize(new { Name = "a", At = new DateTime(2026, 12, 14, 8, 30, 0) }));

            var connection = new Connection("Server=db1,Database=app,Port=3306,User Id=sa,Password=x,ExpiresSecond=60,Connection Timeout=30");
            Console.WriteLine($"Connection: {connection.Address}/{connection.Database}:{connection.Port} expires {connection.Expires}");

            var pair = RSAHelper.Code();
            // Encrypts with pair.Key and decrypts with pair.Value, so the printed text equals
            // "hello" only if Code() returns the two halves of one key pair in that order.
            var secret = RSAHelper.Encrypt("hello", pair.Key);
            Console.WriteLine("RSA round trip: " + RSAHelper.Decrypt(secret, pair.Value));
        }
    }
}
