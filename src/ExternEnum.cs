using System;

public enum DressPersonType
{
	none	= 0,
    tallenor	,
}
// 冲洗阶段的泡沫状态
public enum FoamStatus
{
	/// <summary>
	/// Foam_Show to Foam_Hide take 0 to 2. Foam_Hiding jumps to 4, so 3 is no member.
	/// </summary>
	Foam_Show = 0,																// 显示
	Foam_Showing,																// 显示中
	Foam_Hide,																	// 隐藏
	Foam_Hiding =4 ,															// 隐藏中
	Foam_Scale =5  ,															// 缩小
}
public enum CCStoreType
{
    None,
    Main,
	ActivityMini,
	ItemMini
}
public enum Colors
{
	aqua,
	black,
	blue,
	brown,
	cyan,
	darkblue,
	fuchsia,
	green,
	grey,
	lightblue,
	lime,
	magenta,
	maroon,
	navy,
	olive,
	purple,
	red,
	silver,
	teal,
	white,
	yellow
}
public enum TallenorPlatform
{	
	Unknown,
	iOS,
	Amazon,
	GooglePlay,
	WP8
}
public enum TallenorLanguage
{
	English,
	ChineseSimplified,
	Japanese,
	Korean,
	ChineseTraditional,
}
public enum GameItemID
{
    /// <summary>
    /// Starts at 1, so 0 is no item. Bath items take 1 to 9 before DressUp_Diapers = 10.
    /// </summary>
    Bath_Sponge = 1,                // 澡盆
	Bath_DivingEquipment,			// 潜水器具
	Bath_Duck,						// 小黄鸭
	Bath_BashBootles,    			//泡泡鞋
	Bath_ShowerHeads,				// 花洒喷头
	Bath_OutOther,					// 冲水中其他动画
	Bath_Water,						// 水
	Bath_Goggle,					// 泳镜
	Bath_UI,						// pop

	DressUp_Diapers=10,           //尿布
	NONE_TOTAL,

}
/// <summary>
/// Each value is a layer index from 0 to 31, turned into a mask bit as 1 &lt;&lt; value.
/// </summary>
public enum GameLayer
{
	Default = 0,
	TransparentFX = 1,
	Ignore_Raycast = 2,
	Water = 4,
	UI = 8,
	Screen = 9,
	Dress_Effect = 10,
	Transition = 11,
	Environment = 12,

	SceneContent = 13,
	InteractArea = 14,
}
/// <summary>
/// Bits match GameLayer indices. Environment is 1 &lt;&lt; 12 = 4096. Scene is 4096 + 8192 = 12288,
/// which covers Environment and SceneContent.
/// </summary>
[Flags]
public enum GameLayerMask
{
    None = 0,
	Environment = 1 << 12,
    Scene = (1 << 12) + (1 << 13),
}
public enum GameDressMainCategory
{
	Non				= 0,																// 无
	Dressup			= 1,																// 换装系统
	Makeup			= 2,																// 化妆系统
	Skins			= 3,																// 皮肤系统 // 后台没有用到
	Spa				= 4,																// 温泉系统
    Role            = 5,                                                                // 角色属性
} 
//服装大类子类枚举
public enum GameDressSubCategory
{
	/// <summary>
	/// Values are implicit from Longdress = 1, so inserting a member renumbers every later one.
	/// </summary>
	Non=0,
	//mvp
	//Clothing---服装
    Longdress=1,//连衣裙 
    Shortdress,//连身衣
    Dress,//上下装
    Skirt,//包裙
    //Hair--头
    Hair,//头发
    Crown,//王冠
    Necklace,//项链
    Earrings,//耳坠
    Gloves,//手套
    Handchain,//手链
    Stockings,//袜子
    Shoes,//鞋子
    Stick,//魔法棒
		Suit,//外套
	Package,//小背包
	Scarf,//丝巾
	Skin,//皮肤
	Hat,//帽子
	Glasses,//眼镜
	//mvp-makeup
	//Facial---脸上化妆
	cheek,//腮红---Cheek---Red Face
	eyeshadow,//眼影secondChange的nectColorValue
	eyeliner,//睑内线
	eyelash,//内眼角---Eyes corner
	eyebrow,//眉毛---What
	lipstick,//口红
	lip_gloss,//唇彩---Lip

	eyecolor,//瞳色=IrisColorValue
	painting,//画笔
    //MVP
	//spa Tool
	ball_pen,//圆珠笔，pupilChangeM
	cleanser,//cleanser
	nosestrip,//鼻贴，nose
	pimple,//青春痘
	mask,//面膜
	steam,//蒸汽
	pouch,//美白泡泡
	concealer,//遮瑕膏
	perfume,//perfume
	Tops,//三花----Tops
	Pants,//三花----Pants
    Wings,
    Accessories,
    Vmask,
	//Mvp
	//spa Tool
	Fur,//毛绒---Fur
	Towel,//毛巾
	Bottom,//防水尿裤---Bottom
	Coverups,//外罩衣---Coverups
	Swimwear,//泳装---Swimwear
	//mvp-makeup-Eye
	Bracelet,//手链---Bracelet
    #region MVP dev?
    Jewelry,//饰品
		Bouquet,//捧花
	Veil,//面纱
		VeilGloves,//面纱手套
		Ring,//戒指椅套

		BridemaidsDress,//伴娘服，bridemaids_dress
	BridemaidsHair,//伴娘服，bridemaids_hair
	#endregion

	RoleEye,
	RoleFace,
	RoleMouth,
	RoleNose,
	RoleChain,
}
/// <summary>
/// 音乐
/// </summary>
public enum GameBgMusicType
{
	Default,
	CoverAndMap,//封面和地图
	Spa,//温泉
	DressupAndMakeup,//换装和化妆
	Dance_Music,//舞台音乐
	Dance_Entrance,//大门音乐
	Dance_Select,//选关卡音乐
	Dance_Finished,//舞台通关音乐
	PhotoAndRole,//照片馆
	Wedding_Ceremony,
}
public enum GameDressGroup
{
	Basic			= 0,																	// 基本
	Random_All		 = 1,																	// 全部
	Random_Unlock	 = 2,																	// 解锁
	Random_Lock		 = 3,																	// 未解锁
	Spa_Towel		 = 4,																	// Spa体验时毛巾换装,包换自己的温泉颜色
	/// <summary>
	/// Set to -1 so Basic keeps 0.
	/// </summary>
	None			 = -1,

}

public enum DressAssetType
{
	Icon,
	Model,
	Material,
}
/// <summary>
/// The first five members have the same values as TallenorLanguage. Russia (5) has no match there.
/// </summary>
public enum GameLanguage
{
	English,
	ChineseSimplified,
	Japanese,
	Korean,
	ChineseTraditional,
	Russia,
}
public enum FeedFoodType
{
	None,
	Apple,  //苹果
	Banana,  //香蕉
	Milk,    //牛奶
	Icecream,  //冰激凌
	Porridge,  //粥
}
public enum BedRoomAnimationAvatar
{
	None,
	Body,//身体
	Pillow,//枕头
	Pacifier,  //安抚奶嘴
	Bear,  //小熊
	Radio,   //收音机
	Book,	 //绘本
	Bottle,	 //奶瓶
}
public enum BedRoomBabyIsLike
{
	None,
	Like,
	Unlike,
	Throw,
}
public enum BedRoomToolType
{
	None        = 0,
	Pacifier    = 1,     // 安抚奶嘴
	Radio       = 2,     // 收音机
	BabyBear    = 3,     // 小熊
	Book        = 4,     // 绘本
	FeedingBottle = 5,   // 奶瓶
	Comb        = 6,
}
public enum BooProgressType
{
	Me,
	LeftType,
	RightType,
}
