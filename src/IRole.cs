/// <summary>
/// IRole adds race, quality, body level and a mode view to IEntity; IRoleClass implements it as a
/// plain holder with every property settable.
/// </summary>
public interface IRole : IEntity{
	RaceType RaceType { get; }
	GoodsQuality Quality { get; }
	long BodyLevel { get; }
	RoleModeView Mode { get; }
}

public class IRoleClass : IEntity, IRole{
	public long ID {
		get;set;
	}

	public string Name {
		get;set;
	}

	public string Icon {
		get;set;
	}

	public string Desc {
		get;set;
	}

	public RaceType RaceType {
		get;set;
	}

	public RoleModeView Mode {
		get;set;
	}

	public long Level {
		get;set;
	}

	public long BodyLevel {
		get;set;
	}

	public GoodsQuality Quality {
		get;set;
	}
}
