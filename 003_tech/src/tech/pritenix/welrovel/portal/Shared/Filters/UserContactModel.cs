/*
 * Validates the phone number and email a user supplies for contact.
 */
using System.ComponentModel.DataAnnotations;
using tech.pritenix.welrovel.contracts;


namespace tech.pritenix.welrovel.portal.Shared.Filters;

public class UserContactModel
{
    /// <summary>
    /// Accepts nine digits in three groups of three, each gap an optional space or hyphen, with an
    /// optional +420 prefix: "+420 123-456 789" passes and "12345678" fails.
    /// </summary>
    [Required(ErrorMessage = "Telefon je povinný")]
    [RegularExpression(@"^(\+420\s?)?[0-9]{3}[\s-]?[0-9]{3}[\s-]?[0-9]{3}$",
        ErrorMessage = "Neplatný formát telefonu")]
    public string? Phone { get; set; }

    [Required(ErrorMessage = "Email je povinný")]
    [EmailAddress(ErrorMessage = "Neplatný formát emailu")]
    public string? Email { get; set; }
}
