/*
 * Wraps one token payload, read from a reply's content field.
 */
namespace Talsafen.Api
{
    internal record TalrizoResponse(TokenResponse content);
}
