/*
 * Empty body returned by Account/Check; only the outer Code and Message matter.
 */
namespace PeldaRo.Api.Models.Account.Check
{
    public class CheckResponseBody : IResponseBody
    {
    }
}
