/// <summary>
/// Holds one weapon's stats and ammo. The clip starts full, and reload moves rounds from the
/// reserve into the clip, taking only what is missing. For example, a 12-round clip holding 5 with
/// 3 in reserve becomes 8 with 0 left; with 200 in reserve, it becomes 12 with 193 left.
/// </summary>
public class gun
{
    public string name;
    public float curClip, clipSize, ammoCount;
    public int damage;
    public float fireRate;
    public bool auto;
    public gun(string n, float size, float count, int dmg, float rate, bool fullAuto)
    {
        this.name = n;
        this.curClip = size;
        this.clipSize = size;
        this.ammoCount = count;
        this.damage = dmg;
        this.fireRate = rate;
        auto = fullAuto;
    }

    public void reload()
    {
        if (ammoCount > 0 && curClip < clipSize)
        {
            float needed = clipSize - curClip;
            if (ammoCount < needed)
            {
                curClip += ammoCount;
                ammoCount = 0;
            }
            else
            {
                ammoCount -= needed;
                curClip = clipSize;
            }
        }
    }
}
