/*
 * Shows either the license panel or its open button, never both, fills the panel text from the
 * inspector string, and closes the panel whenever MenuManager raises its shop-opening action.
 */
using UnityEngine;
using UnityEngine.UI;

public class LicenseManager : MonoBehaviour {

    [Header("UI")]
    public Text licenseText;
    public Button OpenLicenseButton;
    public GameObject LicensePanel;
    private bool isOpen;
    [Multiline]
    public string license = string.Empty;

    private void Awake() {
        ViewLicense(false);
        // Trimming means a whitespace-only string leaves the existing Text content untouched.
        license = license.Trim();
        if(license.Length>0 && licenseText) {
            licenseText.text = license;
        }
    }

    void Start() {
        if (MenuManager.Instance) {
            MenuManager.Instance.openShopAction += CloseLicense;
        }
    }

    void CloseLicense() {
        ViewLicense(false);
    }

    public void ViewLicense(bool opened) {
        isOpen = opened;
        if (OpenLicenseButton) {
            OpenLicenseButton.gameObject.SetActive(!isOpen);
        }
        if (LicensePanel) {
            LicensePanel.SetActive(isOpen);
        }
    }

}
