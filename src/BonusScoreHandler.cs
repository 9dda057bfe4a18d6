/*
 * Shows a short rising, fading score badge whenever ShowBonusEffect is called, except during the
 * tutorial. Badges come from ObjectPool2, which fills activeBonusScoreObjectList at Start. Each
 * badge copies this object's local transform, picks a sprite by value, moves upward and fades out
 * over half a second, then is moved away and deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusScoreHandler : MonoBehaviour {

    /// <summary>
    /// Only the first instance to wake is kept here; later ones leave Instance unchanged.
    /// </summary>
    public static BonusScoreHandler Instance;
    public PoolObject bonusScorePrefab;
    public Sprite[] bonusSprites;
    public List<PoolObject> activeBonusScoreObjectList = new List<PoolObject>();

    private Color fadeInColor = new Color(1, 1, 1, 1);
    private Vector3 upDirection = new Vector3(0, 70f, 0);

    private void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    private void Start() {
        // Three badges are created up front, so the first bonuses can draw on objects that already
        // exist.
        ObjectPool2.PreloadObjects(3, bonusScorePrefab, transform, activeBonusScoreObjectList);
    }

    public void ShowBonusEffect(int value) {
        if (!GlobalData.isInTutorial) {
            PoolObject bonusObject = ObjectPool2.Get.Object(bonusScorePrefab, transform, activeBonusScoreObjectList);
            bonusObject.transform.localPosition = transform.localPosition;
            bonusObject.transform.localScale = transform.localScale;
            bonusObject.transform.localRotation = transform.localRotation;
            bonusObject.name = bonusScorePrefab.name;
            // The colour is reset to fully opaque because a reused badge still holds the zero
            // alpha from its last fade.
            bonusObject.image.color = fadeInColor;
            // Values 1 to 4 pick sprites 0 to 3, so a value of 2 shows bonusSprites[1], while any
            // value above 4, such as 7, reuses bonusSprites[3].
            if (value <= 4) {
                bonusObject.image.sprite = bonusSprites[value - 1];
            }
            else {
                bonusObject.image.sprite = bonusSprites[3];
            }
            bonusObject.SetActive(true);

            Vector3 initPos = bonusObject.transform.localPosition;

            bonusObject.transform.Move(this, 0.5f, initPos, upDirection, null);
            bonusObject.image.FadeAlpha(this, 0.5f, 1f, 0, () => {
                // After the fade ends, the badge is moved far away and deactivated, which hides
                // it.
                bonusObject.transform.position = new Vector3(100f, 100f, 100f);
                bonusObject.SetActive(false);
            });
        }
    }

}
