/// <summary>
/// Callback telling an entity that another entity damaged a hit box.
/// </summary>
public interface IDamageListner
{
	void OnOtherEntityDidDamage(Entity p_damager, HitBox p_damagedHitBox);
}
