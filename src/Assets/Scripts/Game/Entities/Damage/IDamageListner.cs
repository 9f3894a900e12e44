// Told when an entity it listens to (e.g. a bullet it shot) hurt a hit box.
public interface IDamageListner
{
	void OnOtherEntityDidDamage(Entity p_damager, HitBox p_damagedHitBox);
}
