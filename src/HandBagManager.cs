using UnityEngine;

/// <summary>
/// Maneja los 6 espacios de la mochila. 
/// Cada slot puede estar en 3 estados posibles:
/// 	- Deactivado (No se puede usar y tiene el temita del candado) (kDisabled)
/// 	- Activado (El jugador posee tal inventario pero no esta con una carta) (kEnabled)
/// 	- En uso (Tiene asignada una carta y no se puede mover) (kInUse)
/// 
/// Por defecto, todos comienzan desactivados.
/// </summary>
public class HandBagManager : MonoBehaviour 
{
	public static HandBagManager self;
	public HandbagSlot[] slots;

	private int enabledSlots;
	private const int kMaxItemsInHandbag = 6; //!<El maximo de objetos que se pueden llevar en la mochila, ejemplo 6, que es la cantidad de espacios

	public class HandbagSlot
	{
		public enum State
		{
			kDisabled = 0,
			kEnabled  = 1,
			kInUse    = 2,
		}

		private State state_;
		public Card card;

		public HandbagSlot() 
		{
			Reset();
		}

		public HandbagSlot(State state,Card.Type type)
		{
			state_ = state;
			if(type != Card.Type.kNone)
				card = CardManager.self.cards[(int) type];
		}

		public State state
		{
			get { return state_; }
			set { state_ = value; }
		}

		public void Reset()
		{
			state_ = State.kDisabled;
			card = null;
		}

		public bool EnableSlot(int index)
		{
			if(state_ != State.kDisabled)
			{
				return false;
			}
			
			state_ = State.kEnabled;
			return true;
		}
	}
	public int unlockedSlots { get { return enabledSlots; } }

	private int[] slot_price_ = new[]{ 20,40,80,160,320,640 };

	void Awake()
	{
		self = this;
		ResetAllProgress();
	}

	void Start() 
	{
	}

	/// <summary>
	/// Every slot goes back to kDisabled and the unlocked count to zero.
	/// </summary>
	public void ResetAllProgress()
	{
		slots = new HandbagSlot[kMaxItemsInHandbag];
		for(int i = 0; i < kMaxItemsInHandbag; i++)
		{
			slots[i] = new HandbagSlot();
		}
		enabledSlots = 0;
	}

	/// <summary>
	/// This recounts the unlocked slots instead of trusting the counter. The price doubles with
	/// each one: with 2 unlocked, the next costs 80. It must only be called while some slot is
	/// still disabled.
	/// </summary>
	public int PriceOfSlot()
	{
		enabledSlots = 0;
		foreach(var slot in slots)
		{
			if(slot.state != HandbagSlot.State.kDisabled)
				enabledSlots++;
		}

		return slot_price_[enabledSlots];
	}

	public bool EnableSlot(int index)
	{
		// The counter grows only when the slot was disabled, so enabling the same slot twice
		// counts once.
		if(!slots[index].EnableSlot(index))
			return false;

		enabledSlots++;
		return true;
	}
}
