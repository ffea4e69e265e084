/*
 * Lists three ways to handle a password: send none, send it hashed, or send plain text.
 */
using System.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Tokens
{
    public enum PasswordOption { SendNone, SendHashed, SendPlainText }
}
