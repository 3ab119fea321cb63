using System.Text.RegularExpressions;

/// <summary>Checks of what the player types (nickname, email, password) and localisation of UI text.</summary>
public static class StringExtensions
{
    static readonly Regex email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>3 to 20 characters, not starting with a digit.</summary>
    public static bool IsNickName(this string text)
    {
        return text != null && text.Length >= 3 && text.Length <= 20 && !char.IsDigit(text[0]);
    }

    public static bool IsNullOrEmpty(this string text)
    {
        return string.IsNullOrEmpty(text);
    }

    /// <summary>The text has got as far as an '@': from then on it is meant to be an email and is checked as one.</summary>
    public static bool IsEmailCondidate(this string text)
    {
        return text != null && text.IndexOf('@') >= 0;
    }

    public static bool IsEmail(this string text)
    {
        return text != null && email.IsMatch(text);
    }

    /// <summary>Longer than six characters, with at least one letter and one digit.</summary>
    public static bool IsPassword(this string text)
    {
        if (text == null || text.Length <= 6)
            return false;
        bool letter = false, digit = false;
        foreach (var c in text)
        {
            letter |= char.IsLetter(c);
            digit |= char.IsDigit(c);
        }
        return letter && digit;
    }

    /// <summary>The text in the player's language.</summary>
    public static string Process(this string text)
    {
        return LocaleContainer.Process(text);
    }
}
