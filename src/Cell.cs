/*
 * Models one board cell in a grid of offset rows, where each cell has up to six neighbours. The
 * cell holds slots of colored block lines that placed blocks fill. It also holds a flag and an
 * overlay object for each obstacle kind: lock, flat, color jail, crystal, rainbow, road, freeze,
 * rope, zombie, princess and castle. Build turns a stage's cell-type flags into those obstacles,
 * and GetCellType folds them back into flags. Removal methods clear the flag at once and defer the
 * visuals through coroutines or DOTween delayed calls, so game logic sees the new state before the
 * animation plays. CheckSnap and Snap handle block placement, and the neighbour getters read the
 * shared board cell array by row-major index.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Cell : MonoBehaviour
{
    /// <summary>
    /// Color slots of this cell, addressed by the same slot index as a Block's blockLines. Snap
    /// copies block slot i into cell slot i, and several methods address slots 0, 1 and 2 directly.
    /// </summary>
    public List<BlockLine> blockLines;

    /// <summary>
    /// Flat position in the board's cells array. GetLeft and GetRight step it by one, so it must
    /// equal IndexY * Define.BOARD_SIZE_X + IndexX.
    /// </summary>
    public int Index { get; set; }

    public int IndexX { get; set; }

    public int IndexY { get; set; }

    /// <summary>
    /// Row parity flag that picks which column the diagonal neighbour getters use. Even rows look
    /// at columns x and x+1, and odd rows look at x-1 and x.
    /// </summary>
    public bool IsOdd { get; set; }

    /// <summary>
    /// Setting true on a cell without a zombie fills random slots with random colors. Setting
    /// false, or setting true while a zombie is present, clears every active slot instead.
    /// </summary>
    public bool IsFixed
    {
        get { return _isFixed; }
        set
        {
            _isFixed = value;

            if (_isFixed && !HasZombie)
            {
                // Each slot gets an independent 50% chance, with a color group drawn from 0 up to,
                // but not including, the stage's colorMax.
                int numActiveLines = 0;
                for (int i = 0; i < Define.BLOCK_LINE_LIMIT; i++)
                {
                    if (Random.Range(0, 100) < 50)
                    {
                        int colorGroup = Random.Range(0, DGSingleton<GameData>.Instance.currentStageData.colorMax);
                        blockLines[i].ActiveLine(colorGroup, DGSingleton<SpritePool>.Instance.blockColors[colorGroup]);
                        numActiveLines++;
                    }
                }
                // No slot was chosen, so one is forced: a roll of 0–33 picks slot 0, 34–67 picks
                // slot 1 and 68–99 picks slot 2. For example, a roll of 50 activates slot 1.
                if (numActiveLines == 0)
                {
                    int prob = Random.Range(0, 100);
                    int colorGroup = Random.Range(0, DGSingleton<GameData>.Instance.currentStageData.colorMax);
                    if (prob < 34)
                    {
                        blockLines[0].ActiveLine(colorGroup, DGSingleton<SpritePool>.Instance.blockColors[colorGroup]);
                        numActiveLines++;
                    }
                    else if (prob < 68)
                    {
                        blockLines[1].ActiveLine(colorGroup, DGSingleton<SpritePool>.Instance.blockColors[colorGroup]);
                        numActiveLines++;
                    }
                    else
                    {
                        blockLines[2].ActiveLine(colorGroup, DGSingleton<SpritePool>.Instance.blockColors[colorGroup]);
                        numActiveLines++;
                    }
                }

                // When every slot is filled with a single color, slot 2 is recolored until it
                // differs from slot 1. The loop redraws rColGroup and applies it to slot 2 each
                // pass, and it stops once that color is no longer slot 1's.
                if (numActiveLines == Define.BLOCK_LINE_LIMIT
                    && blockLines[0].colorGroup == blockLines[1].colorGroup && blockLines[1].colorGroup == blockLines[2].colorGroup)
                {
                    int rColGroup = blockLines[1].colorGroup;
                    while (blockLines[1].colorGroup == rColGroup)
                    {
                        rColGroup = Random.Range(0, DGSingleton<GameData>.Instance.currentStageData.colorMax);
                        blockLines[2].ActiveLine(rColGroup, DGSingleton<SpritePool>.Instance.blockColors[rColGroup]);
                    }
                }
            }
            else
            {
                // Only active slots are cleared, so slots that are already empty are left alone.
                for (int i = 0; i < blockLines.Count; i++)
                {
                    if (blockLines[i].isActiveBlock)
                    {
                        blockLines[i].InActiveLine(false, 0f);
                    }
                }
            }
        }
    }

    private bool _isFixed = false;

    public bool IsHidden
    {
        get { return _isHidden; }
        set { _isHidden = value; }
    }

    private bool _isHidden = false;

    /// <summary>
    /// Lock overlay, created on first lock and parented to the cell so it sits at the cell's local
    /// origin.
    /// </summary>
    private GameObject objLock;

    /// <summary>
    /// Locking spawns the overlay once and reuses it while it exists. Unlocking destroys it.
    /// Neighbour getters skip locked cells unless includeHidden is set.
    /// </summary>
    public bool IsLocked
    {
        get { return _isLocked; }
        set
        {
            _isLocked = value;
            if (_isLocked)
            {
                if (objLock == null)
                {
                    objLock = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_LOCKED, transform);
                    objLock.transform.localPosition = Vector3.zero;
                    objLock.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (objLock != null)
                {
                    Destroy(objLock);
                }
            }
        }
    }

    private bool _isLocked = false;

    private GameObject objFlat;

    public bool HasFlat { get { return _hasFlat; } }

    private bool _hasFlat = false;

    /// <summary>
    /// Does nothing when already flat, so repeated calls never stack overlays.
    /// </summary>
    public void SetFlat()
    {
        if (!_hasFlat)
        {
            _hasFlat = true;
            if (objFlat == null)
            {
                objFlat = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_FLAT, transform);
                objFlat.transform.localPosition = Vector3.zero;
                objFlat.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// The flag drops immediately so CheckSnap and GetCellType see the change at once, while the
    /// overlay and particle wait for the delay.
    /// </summary>
    public void DestroyFlat(Vector3 pos, float delay)
    {
        _hasFlat = false;
        StartCoroutine(coDestroyFlat(pos, delay));
    }

    /// <summary>
    /// Waits for the delay, swaps the overlay for a particle, then after 2 more seconds slides the
    /// particle toward pos. The slide ends 3 seconds after the delay, before the particle's 3.5
    /// second lifetime ends.
    /// </summary>
    IEnumerator coDestroyFlat(Vector3 pos, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (objFlat != null)
        {
            Destroy(objFlat);

            // The offset from this cell to pos, scaled by 10, is used as a relative move. An
            // offset of (5, 0, 0) makes the particle travel by (50, 0, 0) in its parent's local
            // space.
            Vector3 targetPos = ((pos - transform.localPosition) * 10f);

            var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_FLAT, transform.parent).gameObject;
            objParticle.transform.position = transform.position;
            Destroy(objParticle, 3.5f);

            yield return new WaitForSeconds(2);

            objParticle.transform.DOLocalMove(targetPos, 1.0f).SetRelative();
        }
    }

    /// <summary>
    /// Color jails block snapping. They come in two prefabs: a plain one and one holding a
    /// princess.
    /// </summary>
    public bool HasColorJail { get { return _hasColorJail; } }

    public bool HasJailPrincess { get { return _hasJailPrincess; } }

    private GameObject objColorJail;

    private Image imgJailCount;

    private bool _hasColorJail = false;

    private bool _hasJailPrincess = false;

    /// <summary>
    /// Builds the jail overlay once. The princess flag is recorded only when a new overlay is made,
    /// so a later call cannot change it.
    /// </summary>
    public void SetColorJail(bool hasPrincess)
    {
        if (!_hasColorJail)
        {
            _hasColorJail = true;
            if (objColorJail == null)
            {
                _hasJailPrincess = hasPrincess;

                if (hasPrincess)
                {
                    objColorJail = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_PRINCESS_JAIL, transform);
                    objColorJail.transform.localPosition = Vector3.zero;
                    objColorJail.transform.localScale = Vector3.one;

                    // The princess prefab keeps its count image deeper in the hierarchy, under
                    // Door/GameObject/Num.
                    imgJailCount = objColorJail.transform.Find("Door").Find("GameObject").Find("Num").GetComponent<Image>();

                    // The count starts transparent and fades in at 3.5 seconds. Slot 1 is hidden
                    // and then shown again at 3.6 seconds. ChangeJailColor(3f) fills slot 1 at
                    // about 3.3 seconds, so the color appears only after the opening sequence.
                    imgJailCount.color = new Color(1f, 1f, 1f, 0f);
                    imgJailCount.DOFade(1, 0.2f).SetDelay(3.5f);

                    blockLines[1].imgBlock.DOFade(0, 0);
                    blockLines[1].imgBlock.DOFade(1, 0).SetDelay(3.6f);

                    ChangeJailColor(3f);

                    DGSingleton<SFXManager>.Instance.PlayEffect("Princess Open", 1f);
                    DGSingleton<SFXManager>.Instance.PlayEffect("Princess Close", 3.0f);
                }
                else
                {
                    objColorJail = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_COLOR_JAIL, transform);
                    objColorJail.transform.localPosition = Vector3.zero;
                    objColorJail.transform.localScale = Vector3.one;

                    imgJailCount = objColorJail.transform.Find("Image - Jail Count").GetComponent<Image>();

                    ChangeJailColor(0f);
                }

                var rtJail = objColorJail.GetComponent<RectTransform>();
                if (rtJail != null)
                {
                    // Sibling index 2 sets where the jail sits among the cell's UI children, which
                    // decides what draws over it. HasRoad places the road overlay at index 3.
                    rtJail.SetSiblingIndex(2);
                }
            }
        }
    }

    /// <summary>
    /// The flag clears at once. A princess jail also sets princessJailBreak and plays the escape
    /// animation, then destroys the jail 3 seconds later than a plain jail would be destroyed.
    /// </summary>
    public void DestroyJail(float delay, bool castlePrincess)
    {
        _hasColorJail = false;

        if (HasJailPrincess)
        {
            // With castlePrincess the cell also gains its own princess, so RunPrincess can walk it
            // afterwards.
            if (castlePrincess)
            {
                SetPrincess();
            }

            // Held true until coDestroyJail runs. RunPrincess reads it to add the same 3 second
            // wait, so the walk begins after the escape.
            princessJailBreak = true;
            if (objColorJail != null)
            {
                var animJail = objColorJail.GetComponent<Animator>();
                if (animJail != null)
                {
                    animJail.Play("HEXA - Princess escape");
                }
                DGSingleton<SFXManager>.Instance.PlayEffect("Princess Open", 1f);
                DGSingleton<SFXManager>.Instance.PlayEffect("Princess Close", 2.6f);
            }
            StartCoroutine(coDestroyJail(delay + 3.0f));

            DGSingleton<SFXManager>.Instance.PlayEffect("Destroy Princess Jail", 2.8f);
        }
        else
        {
            StartCoroutine(coDestroyJail(delay));
            DGSingleton<SFXManager>.Instance.PlayEffect("Destroy Jail", 0.0f);
        }
    }

    /// <summary>
    /// Clears the break flag, replaces the jail with a particle and empties every active slot, so
    /// the color shown inside the jail does not stay behind.
    /// </summary>
    IEnumerator coDestroyJail(float delay)
    {
        yield return new WaitForSeconds(delay);
        princessJailBreak = false;
        if (objColorJail != null)
        {
            var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_JAIL, transform.parent).gameObject;
            objParticle.transform.position = transform.position;
            Destroy(objColorJail);
            for (int i = 0; i < blockLines.Count; i++)
            {
                if (blockLines[i].isActiveBlock)
                {
                    blockLines[i].InActiveLine(false, 0f);
                }
            }
        }
    }

    private int _jailCount;

    /// <summary>
    /// The count picks a sprite by value minus one: a count of 3 shows spJailCount[2]. Zero or
    /// negative values leave the sprite unchanged. imgJailCount is only assigned in SetColorJail,
    /// so that must run first, which Build does.
    /// </summary>
    public int JailCount
    {
        get { return _jailCount; }
        set
        {
            _jailCount = value;
            if (_jailCount > 0)
            {
                imgJailCount.sprite = DGSingleton<SpritePool>.Instance.spJailCount[_jailCount - 1];
            }
        }
    }

    /// <summary>
    /// After 0.3 seconds plus delay, the cell squashes to zero height over 0.3 seconds. At the flat
    /// moment it fills slot 1 with a random color if that slot is empty, then bounces back over 0.3
    /// seconds. The color is drawn before the sequence starts.
    /// </summary>
    public void ChangeJailColor(float delay)
    {
        DOVirtual.DelayedCall(0.3f + delay, () =>
            {
                if (objColorJail != null)
                {
                    int colorGroup = Random.Range(0, DGSingleton<GameData>.Instance.currentStageData.colorMax);

                    Sequence sequence = DOTween.Sequence();
                    sequence.Append(transform.DOScaleY(0.0f, 0.3f));

                    sequence.AppendCallback(() =>
                    {
                        if (!blockLines[1].isActiveBlock)
                        {
                            blockLines[1].ActiveLine(colorGroup, DGSingleton<SpritePool>.Instance.blockColors[colorGroup]);
                        }
                    });
                    sequence.Append(transform.DOScaleY(1.0f, 0.3f).SetEase(Ease.OutBounce));
                }
            });
    }

    public bool HasCrystal { get { return _hasCrystal; } }

    private GameObject objCrystal;

    private bool _hasCrystal = false;

    /// <summary>
    /// Spawns the crystal overlay once. On a road cell its image shrinks to 88 by 96, so the road
    /// must already be set for this to take effect. Build sets Road before Crystal.
    /// </summary>
    public void SetCrystal()
    {
        if (!_hasCrystal)
        {
            _hasCrystal = true;
            if (objCrystal == null)
            {
                objCrystal = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_CRYSTAL, transform);
                objCrystal.transform.localPosition = Vector3.zero;
                objCrystal.transform.localScale = Vector3.one;

                if (HasRoad)
                {
                    var rt = objCrystal.transform.Find("Image - Obstacle").GetComponent<RectTransform>();
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 88.0f);
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 96.0f);
                }
            }
        }
    }

    /// <summary>
    /// The flag clears now, and the overlay, particle and sound follow after the delay.
    /// </summary>
    public void DestroyCrystal(float delay)
    {
        _hasCrystal = false;
        StartCoroutine(coDestroyCrystal(delay));
    }

    IEnumerator coDestroyCrystal(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (objCrystal != null)
        {
            var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_CRYSTAL, transform.parent).gameObject;
            objParticle.transform.position = transform.position;
            Destroy(objCrystal);

            DGSingleton<SFXManager>.Instance.PlayEffect("Crystal", 0f);
        }
    }

    /// <summary>
    /// Setting true creates the rainbow overlay once and gathers the children of its second child
    /// as pieces. The starting count is 3 when the current stage number equals 61 and 0 otherwise.
    /// Setting false, while an overlay exists, destroys it with a 5 second particle and two sounds,
    /// the second 2 seconds later. Each time a new overlay is made, its pieces are appended to
    /// rainbowPieces.
    /// </summary>
    public bool HasRainbow { get { return _hasRainbow; } set { _hasRainbow = value; if (_hasRainbow) { if (objRainbow == null) { objRainbow = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_RAINBOW, transform); objRainbow.transform.localPosition = Vector3.zero; objRainbow.transform.localScale = Vector3.one; for (int i = 0; i < objRainbow.transform.GetChild(1).childCount; i++) { rainbowPieces.Add(objRainbow.transform.GetChild(1).GetChild(i)); } if (DGSingleton<GameData>.Instance.stage == 61) { RainbowCount = 3; } else { RainbowCount = 0; } } } else if (objRainbow != null) { var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_RAINBOW, transform.parent).gameObject; objParticle.transform.position = transform.position; Destroy(objParticle, 5.0f); Destroy(objRainbow); DGSingleton<SFXManager>.Instance.PlayEffect("HolyLight_1", 0f); DGSingleton<SFXManager>.Instance.PlayEffect("HolyLight_2", 2.0f); } } }

    private GameObject objRainbow;

    private bool _hasRainbow = false;

    private int _rainbowCount;

    /// <summary>
    /// Piece transforms taken from the overlay, in child order. RainbowCount shows them front to
    /// back by index.
    /// </summary>
    private List<Transform> rainbowPieces = new List<Transform>();

    /// <summary>
    /// Pieces with index below the count are switched on, and higher ones are left as they are,
    /// never hidden. With 5 pieces and a count of 3, pieces 0–2 are activated. Any positive count
    /// needs the rainbow overlay to exist.
    /// </summary>
    public int RainbowCount
    {
        get { return _rainbowCount; }
        set
        {
            _rainbowCount = value;

            for (int i = 0; i < rainbowPieces.Count; i++)
            {
                if (i < _rainbowCount)
                {
                    rainbowPieces[i].gameObject.SetActive(true);
                }
            }

            if (_rainbowCount > 0)
            {
                var imgRainbowFlash = objRainbow.transform.Find("RainBow Effect").GetComponent<Image>();
                if (imgRainbowFlash != null)
                {
                    // DOKill stops a running fade, so a quick second increment restarts the flash
                    // from full white instead of fighting the old tween.
                    imgRainbowFlash.DOKill();
                    imgRainbowFlash.color = Color.white;
                    imgRainbowFlash.DOFade(0f, 0.6f);
                }
            }
        }
    }

    GameObject objSpread;

    /// <summary>
    /// Road overlay, created once at sibling index 3. Crystal, zombie and rope sprites check
    /// HasRoad when they are built and shrink to 88 by 96, so road cells should be marked before
    /// those obstacles.
    /// </summary>
    public bool HasRoad
    {
        get
        {
            return _hasRoad;
        }
        set
        {
            _hasRoad = value;

            if (_hasRoad)
            {
                if (objSpread == null)
                {
                    objSpread = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_SPREAD, transform);
                    objSpread.transform.localPosition = Vector3.zero;
                    objSpread.transform.localScale = Vector3.one;

                    var rt = objSpread.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        rt.SetSiblingIndex(3);
                    }
                }
            }
            else
            {
                if (objSpread != null)
                {
                    Destroy(objSpread);
                }
            }
        }
    }
    bool _hasRoad = false;

    /// <summary>
    /// Toggling the idle child off and on restarts whatever plays when it is enabled. It
    /// dereferences objSpread, so it needs a road overlay to exist.
    /// </summary>
    public void ResetRoadEffect()
    {
        var objIdle = objSpread.transform.Find("Par - Idle").gameObject;
        if (objIdle != null)
        {
            objIdle.SetActive(false);
            objIdle.SetActive(true);
        }
    }

    /// <summary>
    /// Turns on the find effect after the delay. Nothing here turns it off again, so repeated calls
    /// only re-set an already active object.
    /// </summary>
    public void ShowRoadStepEffect(float delay)
    {
        if (objSpread != null)
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                var objFind = objSpread.transform.Find("Par - Find").gameObject;
                objFind.SetActive(true);
            });
        }
    }

    public bool IsFrozen { get { return _isFrozen; } }

    GameObject objFreeze;

    bool _isFrozen = false;

    /// <summary>
    /// Only the flag guards creation, so a second SetFrozen while frozen spawns nothing.
    /// </summary>
    public void SetFrozen()
    {
        if (!_isFrozen)
        {
            _isFrozen = true;
            objFreeze = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_FREEZE, transform);
            objFreeze.transform.localPosition = Vector3.zero;
            objFreeze.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The flag clears now. The overlay swap waits for the delay, and the last argument runs that
    /// delay on unscaled time, so a paused or slowed timeScale does not hold it back.
    /// </summary>
    public void DestroyFreeze(float delay)
    {
        if (_isFrozen)
        {
            if (objFreeze != null)
            {
                _isFrozen = false;
                DOVirtual.DelayedCall(delay, () =>
                {
                    Destroy(objFreeze);

                    var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_FREEZE, transform.parent).gameObject;
                    objParticle.transform.position = transform.position;

                }, true);
            }
        }
    }

    public bool HasRope { get { return _hasRope; } }

    private GameObject objRope;

    private bool _hasRope = false;

    /// <summary>
    /// A rope can only be added over an existing zombie. Its zombie image copies the current HP: 2
    /// uses the armored rope sprite, 1 the plain one, and other values keep the prefab's sprite.
    /// </summary>
    public void SetRope()
    {
        if (!_hasRope)
        {
            if (HasZombie)
            {
                if (objZombie != null)
                {
                    _hasRope = true;
                    objRope = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_ROPE, transform);
                    objRope.transform.localPosition = Vector3.zero;
                    objRope.transform.localScale = Vector3.one;

                    var imgZombie = objRope.transform.Find("Image - Zombie").GetComponent<Image>();
                    if (imgZombie != null)
                    {
                        if (GetZombieHP() == 2)
                        {
                            imgZombie.sprite = DGSingleton<SpritePool>.Instance.spRopeArmorZombie;
                        }
                        else if (GetZombieHP() == 1)
                        {
                            imgZombie.sprite = DGSingleton<SpritePool>.Instance.spRopeZombie;
                        }

                        if (HasRoad)
                        {
                            var rtRope = imgZombie.rectTransform;
                            rtRope.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 88.0f);
                            rtRope.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 96.0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors DestroyFreeze: the flag clears immediately and the overlay is replaced by a particle
    /// after the unscaled delay.
    /// </summary>
    public void DestroyRope(float delay)
    {
        if (_hasRope)
        {
            if (objRope != null)
            {
                _hasRope = false;
                DOVirtual.DelayedCall(delay, () =>
                {
                    Destroy(objRope);

                    var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_ROPE, transform.parent).gameObject;
                    objParticle.transform.position = transform.position;
                }, true);
            }
        }
    }

    public bool HasZombie { get { return _hasZombie; } }

    GameObject objZombie;

    bool _hasZombie = false;

    /// <summary>
    /// Places a zombie with the given HP and wipes every active slot, so a zombie cell holds no
    /// color. HP 2 swaps in the armored sprite, and other values keep the prefab's sprite. Build
    /// calls this after IsFixed, so the random colors from IsFixed are cleared here.
    /// </summary>
    public void SetZombie(int hp)
    {
        if (!_hasZombie)
        {
            _hasZombie = true;
            objZombie = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_ZOMBIE, transform);
            objZombie.transform.localPosition = Vector3.zero;
            objZombie.transform.localScale = Vector3.one;

            _zombieHp = hp;

            if (HasRoad)
            {
                var rtZombie = objZombie.transform.Find("Image - Zombie").GetComponent<RectTransform>();
                rtZombie.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 88.0f);
                rtZombie.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 96.0f);
            }

            if (hp == 2)
            {
                var imgZombie = objZombie.transform.Find("Image - Zombie").GetComponent<Image>();
                imgZombie.sprite = DGSingleton<SpritePool>.Instance.spArmorZombie;
            }

            for (int i = 0; i < blockLines.Count; i++)
            {
                if (blockLines[i].isActiveBlock)
                {
                    blockLines[i].InActiveLine(false, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Plays a short spread effect rotated by angle under the zombie. Its inner zombie image is
    /// rotated by -angle so it stays upright. The effect is removed after 0.367 seconds.
    /// </summary>
    public void IncreaseZombie(float angle)
    {
        if (objZombie != null)
        {
            var objZombieSpread = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_ZOMBIE_SPREAD, objZombie.transform).gameObject;
            objZombieSpread.transform.localPosition = Vector3.zero;
            objZombieSpread.transform.localScale = Vector3.one;
            objZombieSpread.transform.localEulerAngles = new Vector3(0f, 0f, angle);
            var tfSpread = objZombieSpread.transform.Find("Spread").Find("Zombie - 1");

            if (tfSpread != null)
            {
                tfSpread.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -angle));
            }

            Destroy(objZombieSpread, 0.367f);

            DGSingleton<SFXManager>.Instance.PlayEffect("IncreaseZombie", 0f);
        }
    }

    public void AnimateZombieShock(float delay)
    {
        StartCoroutine(coAnimateZombieShock(delay));
    }

    IEnumerator coAnimateZombieShock(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (objZombie != null)
        {
            var animZombie = objZombie.GetComponent<Animator>();
            if (animZombie != null)
            {
                animZombie.Play("HEXA - Obstacle - Shock");
            }
        }
    }

    public void AnimateZombieFreezer()
    {
        GameObject objFreezerEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_ZOMBIE_FREEZER, transform);
        objFreezerEffect.transform.localPosition = Vector3.zero;
        objFreezerEffect.transform.localScale = Vector3.one;

        Destroy(objFreezerEffect, 1f);
    }

    private int _zombieHp;

    public int GetZombieHP()
    {
        return _zombieHp;
    }

    /// <summary>
    /// A rope takes the hit first, leaving HP untouched. Without one, HP drops by one: 2 to 1
    /// strips the armor after the delay, 1 to 0 destroys the zombie, and values already at or below
    /// zero change nothing visible.
    /// </summary>
    public void DecreaseZombieHP(float delay)
    {
        if (HasRope)
        {
            DestroyRope(delay);
        }
        else
        {
            _zombieHp--;

            if (_zombieHp == 1)
            {
                StartCoroutine(coDecreaseZombieHP(delay));
            }
            else if (_zombieHp == 0)
            {
                DestroyZombie(delay);
            }
        }
    }

    IEnumerator coDecreaseZombieHP(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (objZombie != null)
        {
            var imgZombie = objZombie.transform.Find("Image - Zombie").GetComponent<Image>();
            imgZombie.sprite = DGSingleton<SpritePool>.Instance.spZombie;

            var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_ZOMBIE_ARMOR, transform.parent).gameObject;
            objParticle.transform.position = transform.position;

            DGSingleton<SFXManager>.Instance.PlayEffect("ZombieArmor", 0f);
        }
    }

    /// <summary>
    /// The flag clears at once, so neighbour getters and CheckSnap treat the cell as free before
    /// the removal animation ends.
    /// </summary>
    public void DestroyZombie(float delay)
    {
        _hasZombie = false;
        StartCoroutine(coDestroyZombie(delay));
    }

    IEnumerator coDestroyZombie(float delay)
    {
        if (objZombie != null)
        {
            // Destruction is scheduled half a second after the particle appears, so the zombie is
            // still visible under the burst. With a delay of 1, the particle spawns at 1 second
            // and the zombie disappears at 1.5.
            Destroy(objZombie, 0.5f + delay);

            yield return new WaitForSeconds(delay);

            var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_DESTROY_ICE, transform.parent).gameObject;
            objParticle.transform.position = transform.position;

            DGSingleton<SFXManager>.Instance.PlayEffect("KillZombie", 0.4f);
        }
    }

    public bool HasPrincess { get { return _hasPrincess; } }

    GameObject objPrincess;

    bool _hasPrincess = false;

    public void SetPrincess()
    {
        if (!_hasPrincess)
        {
            _hasPrincess = true;
            if (objPrincess == null)
            {
                objPrincess = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_PRINCESS, transform);
                objPrincess.transform.localPosition = Vector3.zero;
                objPrincess.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Returns the avatar object, which can be null before SetPrincess or after DestroyPrincess.
    /// </summary>
    public GameObject GetPrincessAvatar()
    {
        return objPrincess;
    }

    private bool princessJailBreak = false;

    public bool isPrincessJailBreak()
    {
        return princessJailBreak;
    }

    /// <summary>
    /// Adds 3 seconds while a princess jail break is in progress, matching the extra wait in
    /// DestroyJail so the walk starts after the escape.
    /// </summary>
    public void RunPrincess(List<Vector3> path, float delay)
    {
        StartCoroutine(coRunPrincess(path, delay + (princessJailBreak ? (3.0f) : 0.0f)));
    }

    /// <summary>
    /// Moves the avatar through each path point in 0.2 second steps, then shrinks it to nothing
    /// over 0.5 seconds. It needs objPrincess to exist.
    /// </summary>
    IEnumerator coRunPrincess(List<Vector3> path, float delay)
    {
        yield return new WaitForSeconds(delay);

        var animPrincess = objPrincess.GetComponent<Animator>();
        if (animPrincess != null)
        {
            animPrincess.Play("HEXA - PrincessWalk");
        }

        var tfWalk = objPrincess.transform.Find("Control").Find("Walk");

        if (path.Count > 1)
        {
            // The walk sprite faces left by default. It flips to -1 on x when the next point lies
            // to the right.
            float scaleDirection = path[1].x > path[0].x ? -1 : 1;
            tfWalk.localScale = new Vector3(scaleDirection, 1, 1);
        }

        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < path.Count; i++)
        {
            // A per-iteration copy, so each callback reads its own step instead of the loop's
            // final value.
            int nextI = i;
            seq.Append(objPrincess.transform.DOMove(path[i], 0.2f));

            if ((nextI + 1) < path.Count)
            {
                seq.AppendCallback(() =>
                {
                    float scaleDirection = path[nextI + 1].x > path[nextI].x ? -1 : 1;
                    tfWalk.localScale = new Vector3(scaleDirection, 1, 1);
                });
            }
        }

        seq.Append(objPrincess.transform.DOScale(0f, 0.5f));
        // Runs alongside the sequence and shrinks the avatar to 0.7 over all but the last step.
        // For a 4-point path, the moves take 0.8 seconds and this shrink takes 0.6. The sequence's
        // final shrink to 0 then starts from 0.7.
        objPrincess.transform.DOScale(0.7f, (path.Count - 1) * 0.2f);

        DGSingleton<SFXManager>.Instance.PlayEffectLoops("Princess Walk", path.Count * 2, 0.1f, 0f);
    }

    /// <summary>
    /// Clears the flag but keeps the avatar in the scene, unlike DestroyPrincess, which also
    /// removes the object.
    /// </summary>
    public void SetPrincessComplete()
    {
        _hasPrincess = false;
    }

    public void DestroyPrincess()
    {
        _hasPrincess = false;
        Destroy(objPrincess);
    }

    GameObject objCastle;

    bool _hasCastle = false;

    public bool HasCastle { get { return _hasCastle; } }

    public void SetCastle()
    {
        if (!_hasCastle)
        {
            _hasCastle = true;
            if (objCastle == null)
            {
                objCastle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_OBSTACLE_CASTLE, transform);
                objCastle.transform.localPosition = Vector3.zero;
                objCastle.transform.localScale = Vector3.one;
            }
        }
    }

    public void CastleFire(float delay)
    {
        StartCoroutine(coCastleFire(delay));
    }

    /// <summary>
    /// The firework particle is parented to the cell's parent at the cell's position, so it is not
    /// scaled with the cell, and it is removed after 3 seconds.
    /// </summary>
    IEnumerator coCastleFire(float delay)
    {
        yield return new WaitForSeconds(delay);
        var objParticle = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_CASTLE_FIRE, transform.parent).gameObject;
        objParticle.transform.position = transform.position;
        Destroy(objParticle, 3.0f);

        DGSingleton<SFXManager>.Instance.PlayEffect("FireWork", 0f);
    }

    public void CastleOpen(float delay)
    {
        StartCoroutine(coCastleOpen(delay));
    }

    IEnumerator coCastleOpen(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (objCastle != null)
        {
            var animCastle = objCastle.GetComponent<Animator>();
            if (animCastle != null)
            {
                animCastle.Play("HEXA - Castle Open");
            }
        }
    }

    public void CastleClose(float delay)
    {
        StartCoroutine(coCastleClose(delay));
    }

    IEnumerator coCastleClose(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (objCastle != null)
        {
            var animCastle = objCastle.GetComponent<Animator>();
            if (animCastle != null)
            {
                animCastle.Play("HEXA - Castle Close");
            }
        }
    }

    public void DestroyCastle()
    {
        _hasCastle = false;
        Destroy(objCastle);
    }

    /// <summary>
    /// In the editor, pointer down and drag both go to OnPointerClick, so sweeping across cells
    /// edits each one, and pointer up ends the sweep. In the game, only a full click is handled.
    /// </summary>
    void Awake()
    {
        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Editor)
        {
            // Stored in the public canvasGroup field, which is only filled in editor mode.
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
            var trigger = gameObject.AddComponent<EventTrigger> ();
            EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
            pointerDownEntry.eventID = EventTriggerType.PointerDown;
            pointerDownEntry.callback.AddListener(OnPointerClick);
            trigger.triggers.Add (pointerDownEntry);

            EventTrigger.Entry dragEntry = new EventTrigger.Entry();
            dragEntry.eventID = EventTriggerType.Drag;
            dragEntry.callback.AddListener(OnPointerClick);
            trigger.triggers.Add(dragEntry);

            EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
            pointerUpEntry.eventID = EventTriggerType.PointerUp;
            pointerUpEntry.callback.AddListener((eventData) => { lastDrag = null; });
            trigger.triggers.Add(pointerUpEntry);
        }
        else
        {
            var trigger = gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerClickEntry = new EventTrigger.Entry();
            pointerClickEntry.eventID = EventTriggerType.PointerClick;
            pointerClickEntry.callback.AddListener(OnPointerClick);
            trigger.triggers.Add(pointerClickEntry);
        }
    }

    public CanvasGroup canvasGroup;

    private GameObject lastDrag;

    /// <summary>
    /// In the editor, the target is the cell under the pointer's raycast, not this cell, so a drag
    /// that starts here still edits whichever cell it crosses.
    /// </summary>
    public void OnPointerClick(BaseEventData eventData)
    {
        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Editor)
        {
            PointerEventData pointerData = (PointerEventData)eventData;
            Vector2 localEventPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), pointerData.position, Camera.main, out localEventPosition);

            if (pointerData.pointerCurrentRaycast.gameObject == null)
            {
                return;
            }

            // Skips the cell already handled in this drag, so holding the pointer on one cell
            // edits it only once until the pointer is released.
            if (pointerData.pointerCurrentRaycast.gameObject == lastDrag)
            {
                return;
            }

            Cell cell = pointerData.pointerCurrentRaycast.gameObject.GetComponent<Cell>();
            if (cell == null)
            {
                return;
            }

            lastDrag = pointerData.pointerCurrentRaycast.gameObject;
            EditorUI.Instance.OnCellClicked(cell);
        }
        else if (GameScene.Instance != null)
        {
            GameScene.Instance.OnClickCell(this);
        }
    }

    /// <summary>
    /// Applies each flag in a fixed order that other methods rely on. Road comes before Crystal,
    /// Zombie and Rope so their sprites shrink. Fixed comes before Zombie, so a zombie wipes the
    /// random colors. Zombie comes before Rope, since SetRope needs a zombie. Flags not set are
    /// skipped without clearing anything.
    /// </summary>
    public void Build(Stage.CellType cellType)
    {
        if ((cellType & Stage.CellType.Hidden) == Stage.CellType.Hidden)
        {
            IsHidden = true;
        }
        if ((cellType & Stage.CellType.Fixed) == Stage.CellType.Fixed)
        {
            IsFixed = true;
        }
        if ((cellType & Stage.CellType.Road) == Stage.CellType.Road)
        {
            HasRoad = true;
        }
        if ((cellType & Stage.CellType.Flat) == Stage.CellType.Flat)
        {
            SetFlat();
        }
        if ((cellType & Stage.CellType.ColorJail) == Stage.CellType.ColorJail)
        {
            // Finds the first jail entry for this cell's Index and uses its princess flag and
            // count. With no matching entry, no jail is built. JailCount is set after SetColorJail
            // because it needs the count image.
            for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.jail.Count; i++)
            {
                if (DGSingleton<GameData>.Instance.currentStageData.jail[i].index == Index)
                {
                    SetColorJail(DGSingleton<GameData>.Instance.currentStageData.jail[i].isPrincess);
                    JailCount = DGSingleton<GameData>.Instance.currentStageData.jail[i].count;
                    break;
                }
            }
        }
        if ((cellType & Stage.CellType.Crystal) == Stage.CellType.Crystal)
        {
            SetCrystal();
        }
        if ((cellType & Stage.CellType.Rainbow) == Stage.CellType.Rainbow)
        {
            HasRainbow = true;
        }
        if ((cellType & Stage.CellType.Zombie) == Stage.CellType.Zombie)
        {
            // The zombie's HP comes from the first stage zombie entry with this Index. Without a
            // match, the cell gets no zombie.
            for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.zombie.Count; i++)
            {
                if (DGSingleton<GameData>.Instance.currentStageData.zombie[i].index == Index)
                {
                    SetZombie(DGSingleton<GameData>.Instance.currentStageData.zombie[i].hp);
                    break;
                }
            }
        }
        if ((cellType & Stage.CellType.Locked) == Stage.CellType.Locked)
        {
            IsLocked = true;
        }
        if ((cellType & Stage.CellType.Princess) == Stage.CellType.Princess)
        {
            SetPrincess();
            GetPrincessAvatar().GetComponent<Animator>().Play("HEXA - PrincessIdle");
        }
        if ((cellType & Stage.CellType.Castle) == Stage.CellType.Castle)
        {
            SetCastle();
        }
        if ((cellType & Stage.CellType.Freeze) == Stage.CellType.Freeze)
        {
            SetFrozen();
        }
        if ((cellType & Stage.CellType.Rope) == Stage.CellType.Rope)
        {
            SetRope();
        }
    }

    /// <summary>
    /// Rebuilds the flag set from the current state, starting from Normal and adding one flag per
    /// active property. Jail count, zombie HP and rainbow count are not encoded here.
    /// </summary>
    public Stage.CellType GetCellType()
    {
        Stage.CellType cellType = Stage.CellType.Normal;

        if (IsHidden)
        {
            cellType |= Stage.CellType.Hidden;
        }
        if (IsFixed)
        {
            cellType |= Stage.CellType.Fixed;
        }
        if (HasFlat)
        {
            cellType |= Stage.CellType.Flat;
        }
        if (HasColorJail)
        {
            cellType |= Stage.CellType.ColorJail;
        }
        if (HasCrystal)
        {
            cellType |= Stage.CellType.Crystal;
        }
        if (HasRainbow)
        {
            cellType |= Stage.CellType.Rainbow;
        }
        if (HasRoad)
        {
            cellType |= Stage.CellType.Road;
        }
        if (HasZombie)
        {
            cellType |= Stage.CellType.Zombie;
        }
        if (IsLocked)
        {
            cellType |= Stage.CellType.Locked;
        }
        if (HasPrincess)
        {
            cellType |= Stage.CellType.Princess;
        }
        if (HasCastle)
        {
            cellType |= Stage.CellType.Castle;
        }
        if (IsFrozen)
        {
            cellType |= Stage.CellType.Freeze;
        }
        if (HasRope)
        {
            cellType |= Stage.CellType.Rope;
        }

        return cellType;
    }

    /// <summary>
    /// Copies each active slot of the block into the same slot of this cell, keeping the block's
    /// color group and image color. When CheckSnap fails, the cell is left unchanged and false is
    /// returned.
    /// </summary>
    public bool Snap(Block block)
    {
        if (!CheckSnap(block))
        {
            return false;
        }
        for (int i = 0; i < Define.BLOCK_LINE_LIMIT; i++)
        {
            if (block.blockLines[i].isActiveBlock)
            {
                blockLines[i].ActiveLine(block.blockLines[i].colorGroup, block.blockLines[i].imgBlock.color);
            }
        }

        return true;
    }

    /// <summary>
    /// Hidden cells and cells with a zombie, rainbow, jail, crystal, lock, princess, castle or
    /// freeze refuse any block. Flat, road and rope do not block by themselves. Otherwise the block
    /// fits only where none of its active slots meets an active cell slot. For example, a block
    /// using slots 0 and 2 fits a cell that only has slot 1 filled.
    /// </summary>
    public bool CheckSnap(Block block)
    {
        if (IsHidden || HasZombie || HasRainbow || HasColorJail || HasCrystal || IsLocked || HasPrincess || HasCastle || IsFrozen)
        {
            return false;
        }

        for (int i = 0; i < Define.BLOCK_LINE_LIMIT; i++)
        {
            if (block.blockLines[i].isActiveBlock)
            {
                if (blockLines[i].isActiveBlock)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Column 0 has no left neighbour. excludeObstacle rejects zombie, rainbow, princess, castle
    /// and frozen cells, but not jail, crystal or locked ones. Unless includeHidden is set, hidden
    /// and locked cells are also rejected. The obstacle test runs first, so includeHidden does not
    /// bring back an obstacle cell.
    /// </summary>
    public Cell GetLeft(bool excludeObstacle, bool includeHidden = false)
    {
        if (IndexX > 0)
        {
            Cell cLeft = DGSingleton<GameData>.Instance.board.cells[Index - 1];

            if (excludeObstacle)
            {
                if (cLeft.HasZombie || cLeft.HasRainbow || cLeft.HasPrincess || cLeft.HasCastle || cLeft.IsFrozen)
                {
                    return null;
                }
            }

            if (includeHidden)
            {
                return cLeft;
            }
            else
            {
                if (!cLeft.IsHidden && !cLeft.IsLocked)
                {
                    return cLeft;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same rules as GetLeft, bounded by the last column at Define.BOARD_SIZE_X - 1.
    /// </summary>
    public Cell GetRight(bool excludeObstacle, bool includeHidden = false)
    {
        if (IndexX < Define.BOARD_SIZE_X - 1)
        {
            Cell cRight = DGSingleton<GameData>.Instance.board.cells[Index + 1];

            if (excludeObstacle)
            {
                if (cRight.HasZombie || cRight.HasRainbow  || cRight.HasPrincess || cRight.HasCastle || cRight.IsFrozen)
                {
                    return null;
                }
            }

            if (includeHidden)
            {
                return cRight;
            }
            else
            {
                if (!cRight.IsHidden && !cRight.IsLocked)
                {
                    return cRight;
                }
            }
        }
        return null;
    }

    public Cell GetTopLeft(bool excludeObstacle, bool includeHidden = false)
    {
        // Even rows reach up to the same column and odd rows to the column on the left. For an
        // even-row cell at x=3, y=2, the index is 1 * BOARD_SIZE_X + 3.
        int indexX = !IsOdd ? IndexX : IndexX - 1;

        if (indexX >= 0 && IndexY - 1 >= 0)
        {
            int indexTL = (IndexY - 1) * Define.BOARD_SIZE_X + indexX;
            Cell cTopLeft = DGSingleton<GameData>.Instance.board.cells[indexTL];

            if (excludeObstacle)
            {
                if (cTopLeft.HasZombie || cTopLeft.HasRainbow || cTopLeft.HasPrincess || cTopLeft.HasCastle || cTopLeft.IsFrozen)
                {
                    return null;
                }
            }

            if (includeHidden)
            {
                return cTopLeft;
            }
            else
            {
                if (!cTopLeft.IsHidden && !cTopLeft.IsLocked)
                {
                    return cTopLeft;
                }
            }
        }
        return null;
    }

    public Cell GetTopRight(bool excludeObstacle, bool includeHidden = false)
    {
        // Even rows reach up to the column on the right and odd rows to the same column. The
        // result must stay below BOARD_SIZE_X, so an even-row cell in the last column has no
        // top-right neighbour.
        int indexX = !IsOdd ? IndexX + 1 : IndexX;

        if (indexX < Define.BOARD_SIZE_X && IndexY - 1 >= 0)
        {
            int indexTR = (IndexY - 1) * Define.BOARD_SIZE_X + indexX;
            Cell cTopRight = DGSingleton<GameData>.Instance.board.cells[indexTR];

            if (excludeObstacle)
            {
                if (cTopRight.HasZombie || cTopRight.HasRainbow || cTopRight.HasPrincess || cTopRight.HasCastle || cTopRight.IsFrozen)
                {
                    return null;
                }
            }

            if (includeHidden)
            {
                return cTopRight;
            }
            else
            {
                if (!cTopRight.IsHidden && !cTopRight.IsLocked)
                {
                    return cTopRight;
                }
            }
        }
        return null;
    }

    public Cell GetBottomLeft(bool excludeObstacle, bool includeHidden = false)
    {
        // Uses the same column choice as GetTopLeft, one row down, and returns nothing on the last
        // row, IndexY = BOARD_SIZE_Y - 1.
        int indexX = !IsOdd ? IndexX : IndexX - 1;

        if (indexX >= 0 && IndexY + 1 < Define.BOARD_SIZE_Y)
        {
            int indexBL = (IndexY + 1) * Define.BOARD_SIZE_X + indexX;
            Cell cBottomLeft = DGSingleton<GameData>.Instance.board.cells[indexBL];

            if (excludeObstacle)
            {
                if (cBottomLeft.HasZombie || cBottomLeft.HasRainbow || cBottomLeft.HasPrincess || cBottomLeft.HasCastle || cBottomLeft.IsFrozen)
                {
                    return null;
                }
            }

            if (includeHidden)
            {
                return cBottomLeft;
            }
            else
            {
                if (!cBottomLeft.IsHidden && !cBottomLeft.IsLocked)
                {
                    return cBottomLeft;
                }
            }
        }
        return null;
    }

    public Cell GetBottomRight(bool excludeObstacle, bool includeHidden = false)
    {
        // Uses the same column choice as GetTopRight, one row down, with both the column and row
        // bounds checked.
        int indexX = !IsOdd ? IndexX + 1 : IndexX;

        if (indexX < Define.BOARD_SIZE_X && IndexY + 1 < Define.BOARD_SIZE_Y)
        {
            int indexBR = (IndexY + 1) * Define.BOARD_SIZE_X + indexX;
            Cell cBottomRight = DGSingleton<GameData>.Instance.board.cells[indexBR];

            if (excludeObstacle)
            {
                if (cBottomRight.HasZombie || cBottomRight.HasRainbow || cBottomRight.HasPrincess  || cBottomRight.HasCastle || cBottomRight.IsFrozen)
                {
                    return null;
                }
            }

            if (includeHidden)
            {
                return cBottomRight;
            }
            else
            {
                if (!cBottomRight.IsHidden && !cBottomRight.IsLocked)
                {
                    return cBottomRight;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the neighbours in the fixed order top-left, top-right, left, right, bottom-left,
    /// bottom-right. Missing or filtered neighbours are left out, so the list holds 0 to 6 cells,
    /// and callers cannot tell a direction from a position.
    /// </summary>
    public List<Cell> GetAroundCells(bool excludeObstacle, bool includeHidden = false)
    {
        List<Cell> aroundCells = new List<Cell>();

        Cell check = GetTopLeft(excludeObstacle, includeHidden);
        if (check != null)
        {
            aroundCells.Add(check);
        }
        check = GetTopRight(excludeObstacle, includeHidden);
        if (check != null)
        {
            aroundCells.Add(check);
        }
        check = GetLeft(excludeObstacle, includeHidden);
        if (check != null)
        {
            aroundCells.Add(check);
        }
        check = GetRight(excludeObstacle, includeHidden);
        if (check != null)
        {
            aroundCells.Add(check);
        }
        check = GetBottomLeft(excludeObstacle, includeHidden);
        if (check != null)
        {
            aroundCells.Add(check);
        }
        check = GetBottomRight(excludeObstacle, includeHidden);
        if (check != null)
        {
            aroundCells.Add(check);
        }

        return aroundCells;
    }
}
