/*
 * Login and password-reset form models, validated through data annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace Silver.Models.ViewModels;

public class LoginViewModel
{
    [Required]
    public string UserName { get; set; }
    [Required]
    public string Password { get; set; }
    public bool IsPartner { get; set; }
}

public class ResetPasswordViewModel
{
    [Required]
    public string Password { get; set; }
    /// <summary>
    /// Validation fails when this differs from Password, e.g. "abc" against "abd", and shows the
    /// given message.
    /// </summary>
    [Required, Compare(nameof(Password), ErrorMessage = "The passwords do not match.")]
    public string ConfirmPassword { get; set; }
}

/// <summary>Position reported by the browser (JS interop result).</summary>
public class BrowserLocation
{
}
