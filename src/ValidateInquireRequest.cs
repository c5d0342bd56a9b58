using UnityEngine;

public class ValidateInquireRequest : MonoBehaviour {

    /// <summary>
    /// The phone rule of SettingsPannelManager (10 characters that parse as an int) and a message
    /// that is not empty.
    /// </summary>
    public bool IsValid(string phone, string message)
    {
        int number;
        return phone != null && phone.Length == 10 && int.TryParse(phone, out number) && !string.IsNullOrEmpty(message);
    }
}
