/*
 * Declares an internal class that has no members of its own.
 */
using System.Security.Cryptography;


internal class Lock
{
    
}
