/*
 * Turns a Chinese city or district name into a fixed percent-encoded byte string by table lookup,
 * with no encoder called at run time. CityName and UrlName are parallel arrays: the name at index
 * i in CityName pairs with the encoded text at the same index in UrlName, so the order of both
 * arrays must be kept in step. GetUrlEncoding is the only entry point. It scans CityName for an
 * exact match and returns the UrlName entry at that index, or the literal "no" when nothing
 * matches. Both arrays are static and only read, so calls need no setup and may come in any order.
 * CityName is internal, so other code in the same assembly can read the name list, while UrlName
 * stays private to this class.
 */
using System;

namespace ChinaWeatherLib
{
    /// <summary>
    /// 天气预报库，标准C#类库
    /// 这个类用来将用户输入的中文城市名转换为配合网址的GB2312编码
    /// </summary>
    public class CityToUrl
    {
        //一下是中国的所有城市和地区
        internal static string[] CityName = { "北京", "大兴", "昌平", "通州", "怀柔", "顺义", "延庆", "门头沟", "房山", "平谷", "密云",
            "合肥", "黄山", "九华山", "芜湖", "蚌埠", "淮南", "马鞍山", "淮北", "铜陵", "安庆", "滁州", "阜阳", "宿州", "巢湖", "毫州", "池州", "宣城", "六安",
            "重庆", "奉节", "涪陵", "梁平", "开县", "黔江", "潼南", "垫江", "巫山", "江津", "合川", "永川", "丰都", "北碚", "璧山", "南川", "长寿", "武隆", "彭水",
            "綦江", "秀山", "万州", "荣昌", "铜梁", "城口", "巫溪", "忠县", "石柱", "大足", "酉阳", "江北",
            "福州", "厦门", "莆田", "三明", "泉州", "漳州", "南平", "龙岩", "宁德",
            "兰州", "白银", "天水", "嘉峪关", "酒泉", "武威", "张掖", "平凉", "庆阳", "定西", "甘南", "临夏",
            "广州", "汕头", "深圳", "珠海", "湛江", "佛山", "梅州", "肇庆", "阳江", "韶关", "江门", "茂名", "惠州", "汕尾", "河源", "清远", "东莞", "中山", "潮州", "揭阳", "云浮",
            "南宁", "桂林", "北海", "柳州", "防城港", "钦州", "贵港", "玉林", "百色", "贺州", "河池", "来宾", "崇左", "梧州",
            "贵阳", "六盘水", "遵义", "安顺", "铜仁", "毕节",
            "海口", "三亚", "琼海", "儋州", "文昌", "万宁", "东方", "澄迈", "定安", "屯昌", "临高", "白沙", "乐东", "陵水", "报亭", "琼中", "五指山", "昌江", "西沙群岛", "南沙群岛",
            "石家庄", "承德", "秦皇岛", "保定", "唐山", "邯郸", "邢台", "张家口", "沧州", "廊坊", "衡水", "任丘",
            "郑州", "洛阳", "开封", "平顶山", "焦作", "鹤壁", "新乡", "安阳", "濮阳", "许昌", "漯河", "三门峡", "南阳", "信阳", "周口", "驻马店", "济源", "商丘",
            "武汉", "宜昌", "恩施", "黄石", "襄阳", "荆门", "鄂州", "孝感", "黄冈", "咸宁", "仙桃", "天门", "潜江", "神农架", "荆州", "十堰",
            "长沙", "张家界", "益阳", "株洲", "湘潭", "衡阳", "邵阳", "岳阳", "常德", "郴州", "怀化", "娄底", "永州",
            "哈尔滨", "大兴安岭", "黑河", "齐齐哈尔", "鹤岗", "双鸭山", "鸡西", "大庆", "伊春", "牡丹江", "佳木斯", "七台河", "绥化",
            "长春", "吉林", "辽源", "通化", "白山", "松原", "白城", "四平","东岗",
            "南京", "苏州", "无锡", "扬州", "徐州", "常州", "南通", "连云港", "淮安", "盐城", "镇江", "泰州", "宿迁",
            "南昌", "景德镇", "赣州", "萍乡", "新余", "九江", "鹰潭", "宜春", "抚州", "上饶", "吉安", "宁冈",
            "沈阳", "大连", "丹东", "鞍山", "锦州", "抚顺", "本溪", "葫芦岛", "营口", "盘锦", "阜新", "辽阳", "铁岭", "朝阳",
            "呼和浩特", "阿拉善盟", "包头", "乌海", "赤峰", "通辽", "呼伦贝尔", "鄂尔多斯", "巴彦淖尔", "兴安盟", "乌兰察布", "图里河", "博克图", "拐子湖",
            "巴音毛道", "那仁宝力格", "满都拉", "海力素", "朱日和", "吉兰太", "锡林郭勒盟", "宝国图",
            "银川", "石嘴山", "固原", "吴忠", "中卫",
            "西宁", "海东", "果洛", "玉树",
            "济南", "青岛", "烟台", "威海", "潍坊", "淄博", "枣庄", "东营", "济宁", "泰安", "日照", "莱芜", "德州", "临沂", "聊城", "滨州", "菏泽",
            "西安", "延安", "铜川", "宝鸡", "汉中", "渭南", "榆林", "安康", "商洛", "咸阳",
            "太原", "大同", "阳泉", "长治", "晋城", "朔州", "忻州", "临汾", "运城",
            "上海", "崇明", "宝山", "金山", "青浦", "南汇", "奉贤", "松江",
            "成都", "绵阳", "自贡", "攀枝花", "德阳", "广元", "遂宁", "乐山", "南充", "宜宾", "广安", "达州", "雅安", "巴中", "资阳", "阿坝", "甘孜", "泸州", "眉山",
            "天津", "塘沽", "蓟县", "汉沽", "大港", "东丽", "津南", "北辰", "武清", "宝坻", "宁河", "静海", "西青",
            "拉萨", "林芝", "那曲", "昌都", "泽当", "日喀则", "狮泉河",
            "乌鲁木齐", "吐鲁番", "伊犁", "克拉玛依", "石河子", "哈密", "和田", "阿克苏", "喀什", "昌吉", "阿勒泰", "塔城", "阿拉山口",
            "昆明", "大理", "丽江", "西双版纳", "普洱", "玉溪", "保山", "邵通", "临沧", "红河", "楚雄", "德宏", "文山", "怒江",
            "杭州", "宁波", "温州", "嘉兴", "湖州", "绍兴", "舟山", "衢州", "金华", "台州", "丽水",
            "香港","澳门","台北","高雄","滕州"
        };
        //以下是中国的城市和地区对应的GB2312网址编码
        private static string[] UrlName =
        {
            "%b1%b1%be%a9", "%b4%f3%d0%cb", "%b2%fd%c6%bd", "%cd%a8%d6%dd", "%bb%b3%c8%e1", "%cb%b3%d2%e5", "%d1%d3%c7%ec", "%c3%c5%cd%b7%b9%b5", "%b7%bf%c9%bd", "%c6%bd%b9%c8", "%c3%dc%d4%c6",
            "%ba%cf%b7%ca", "%bb%c6%c9%bd", "%be%c5%bb%aa%c9%bd", "%ce%df%ba%fe", "%b0%f6%b2%ba", "%bb%b4%c4%cf", "%c2%ed%b0%b0%c9%bd", "%bb%b4%b1%b1", "%cd%ad%c1%ea", "%b0%b2%c7%ec", "%b3%fc%d6%dd", "%b8%b7%d1%f4", "%cb%de%d6%dd", "%b3%b2%ba%fe", "%ba%c1%d6%dd", "%b3%d8%d6%dd", "%d0%fb%b3%c7", "%c1%f9%b0%b2",
            "%d6%d8%c7%ec", "%b7%ee%bd%da", "%b8%a2%c1%ea", "%c1%ba%c6%bd", "%bf%aa%cf%d8", "%c7%ad%bd%ad", "%e4%fc%c4%cf", "%b5%e6%bd%ad", "%ce%d7%c9%bd", "%bd%ad%bd%f2", "%ba%cf%b4%a8", "%d3%c0%b4%a8", "%b7%e1%b6%bc", "%b1%b1%ed%d5", "%e8%b5%c9%bd", "%c4%cf%b4%a8", "%b3%a4%ca%d9", "%ce%e4%c2%a1", "%c5%ed%cb%ae",
            "%f4%eb%bd%ad", "%d0%e3%c9%bd", "%cd%f2%d6%dd", "%c8%d9%b2%fd", "%cd%ad%c1%ba", "%b3%c7%bf%da", "%ce%d7%cf%aa", "%d6%d2%cf%d8", "%ca%af%d6%f9", "%b4%f3%d7%e3", "%d3%cf%d1%f4", "%bd%ad%b1%b1",
            "%b8%a3%d6%dd", "%cf%c3%c3%c5", "%c6%ce%cc%ef", "%c8%fd%c3%f7", "%c8%aa%d6%dd", "%d5%c4%d6%dd", "%c4%cf%c6%bd", "%c1%fa%d1%d2", "%c4%fe%b5%c2",
            "%c0%bc%d6%dd", "%b0%d7%d2%f8", "%cc%ec%cb%ae", "%bc%ce%d3%f8%b9%d8", "%be%c6%c8%aa", "%ce%e4%cd%fe", "%d5%c5%d2%b4", "%c6%bd%c1%b9", "%c7%ec%d1%f4", "%b6%a8%ce%f7", "%b8%ca%c4%cf", "%c1%d9%cf%c4",
            "%b9%e3%d6%dd", "%c9%c7%cd%b7", "%c9%ee%db%da", "%d6%e9%ba%a3", "%d5%bf%bd%ad", "%b7%f0%c9%bd", "%c3%b7%d6%dd", "%d5%d8%c7%ec", "%d1%f4%bd%ad", "%c9%d8%b9%d8", "%bd%ad%c3%c5", "%c3%af%c3%fb", "%bb%dd%d6%dd", "%c9%c7%ce%b2", "%ba%d3%d4%b4", "%c7%e5%d4%b6", "%b6%ab%dd%b8", "%d6%d0%c9%bd", "%b3%b1%d6%dd", "%bd%d2%d1%f4", "%d4%c6%b8%a1",
            "%c4%cf%c4%fe", "%b9%f0%c1%d6", "%b1%b1%ba%a3", "%c1%f8%d6%dd", "%b7%c0%b3%c7%b8%db", "%c7%d5%d6%dd", "%b9%f3%b8%db", "%d3%f1%c1%d6", "%b0%d9%c9%ab", "%ba%d8%d6%dd", "%ba%d3%b3%d8", "%c0%b4%b1%f6", "%b3%e7%d7%f3", "%ce%e0%d6%dd",
            "%b9%f3%d1%f4", "%c1%f9%c5%cc%cb%ae", "%d7%f1%d2%e5", "%b0%b2%cb%b3", "%cd%ad%c8%ca", "%b1%cf%bd%da",
            "%ba%a3%bf%da", "%c8%fd%d1%c7", "%c7%ed%ba%a3", "%d9%d9%d6%dd", "%ce%c4%b2%fd", "%cd%f2%c4%fe", "%b6%ab%b7%bd", "%b3%ce%c2%f5", "%b6%a8%b0%b2", "%cd%cd%b2%fd", "%c1%d9%b8%df", "%b0%d7%c9%b3", "%c0%d6%b6%ab", "%c1%ea%cb%ae", "%b1%a8%cd%a4", "%c7%ed%d6%d0", "%ce%e5%d6%b8%c9%bd", "%b2%fd%bd%ad", "%ce%f7%c9%b3%c8%ba%b5%ba", "%c4%cf%c9%b3%c8%ba%b5%ba",
            "%ca%af%bc%d2%d7%af", "%b3%d0%b5%c2", "%c7%d8%bb%ca%b5%ba", "%b1%a3%b6%a8", "%cc%c6%c9%bd", "%ba%aa%b5%a6", "%d0%cf%cc%a8", "%d5%c5%bc%d2%bf%da", "%b2%d7%d6%dd", "%c0%c8%b7%bb", "%ba%e2%cb%ae", "%c8%ce%c7%f0",
            "%d6%a3%d6%dd", "%c2%e5%d1%f4", "%bf%aa%b7%e2", "%c6%bd%b6%a5%c9%bd", "%bd%b9%d7%f7", "%ba%d7%b1%da", "%d0%c2%cf%e7", "%b0%b2%d1%f4", "%e5%a7%d1%f4", "%d0%ed%b2%fd", "%e4%f0%ba%d3", "%c8%fd%c3%c5%cf%bf", "%c4%cf%d1%f4", "%d0%c5%d1%f4", "%d6%dc%bf%da", "%d7%a4%c2%ed%b5%ea", "%bc%c3%d4%b4", "%c9%cc%c7%f0",
            "%ce%e4%ba%ba", "%d2%cb%b2%fd", "%b6%f7%ca%a9", "%bb%c6%ca%af", "%cf%e5%d1%f4", "%be%a3%c3%c5", "%b6%f5%d6%dd", "%d0%a2%b8%d0", "%bb%c6%b8%d4", "%cf%cc%c4%fe", "%cf%c9%cc%d2", "%cc%ec%c3%c5", "%c7%b1%bd%ad", "%c9%f1%c5%a9%bc%dc", "%be%a3%d6%dd", "%ca%ae%d1%df",
            "%b3%a4%c9%b3", "%d5%c5%bc%d2%bd%e7", "%d2%e6%d1%f4", "%d6%ea%d6%de", "%cf%e6%cc%b6", "%ba%e2%d1%f4", "%c9%db%d1%f4", "%d4%c0%d1%f4", "%b3%a3%b5%c2", "%b3%bb%d6%dd", "%bb%b3%bb%af", "%c2%a6%b5%d7", "%d3%c0%d6%dd",
            "%b9%fe%b6%fb%b1%f5", "%b4%f3%d0%cb%b0%b2%c1%eb", "%ba%da%ba%d3", "%c6%eb%c6%eb%b9%fe%b6%fb", "%ba%d7%b8%da", "%cb%ab%d1%bc%c9%bd", "%bc%a6%ce%f7", "%b4%f3%c7%ec", "%d2%c1%b4%ba", "%c4%b5%b5%a4%bd%ad", "%bc%d1%c4%be%cb%b9", "%c6%df%cc%a8%ba%d3", "%cb%e7%bb%af",
            "%b3%a4%b4%ba", "%bc%aa%c1%d6", "%c1%c9%d4%b4", "%cd%a8%bb%af", "%b0%d7%c9%bd", "%cb%c9%d4%ad", "%b0%d7%b3%c7", "%cb%c4%c6%bd", "%b6%ab%b8%da",
            "%c4%cf%be%a9", "%cb%d5%d6%dd", "%ce%de%ce%fd", "%d1%ef%d6%dd", "%d0%ec%d6%dd", "%b3%a3%d6%dd", "%c4%cf%cd%a8", "%c1%ac%d4%c6%b8%db", "%bb%b4%b0%b2", "%d1%ce%b3%c7", "%d5%f2%bd%ad", "%cc%a9%d6%dd", "%cb%de%c7%a8",
            "%c4%cf%b2%fd", "%be%b0%b5%c2%d5%f2", "%b8%d3%d6%dd", "%c6%bc%cf%e7", "%d0%c2%d3%e0", "%be%c5%bd%ad", "%d3%a5%cc%b6", "%d2%cb%b4%ba", "%b8%a7%d6%dd", "%c9%cf%c8%c4", "%bc%aa%b0%b2", "%c4%fe%b8%d4",
            "%c9%f2%d1%f4", "%b4%f3%c1%ac", "%b5%a4%b6%ab", "%b0%b0%c9%bd", "%bd%f5%d6%dd", "%b8%a7%cb%b3", "%b1%be%cf%aa", "%ba%f9%c2%ab%b5%ba", "%d3%aa%bf%da", "%c5%cc%bd%f5", "%b8%b7%d0%c2", "%c1%c9%d1%f4", "%cc%fa%c1%eb", "%b3%af%d1%f4",
            "%ba%f4%ba%cd%ba%c6%cc%d8", "%b0%a2%c0%ad%c9%c6%c3%cb", "%b0%fc%cd%b7", "%ce%da%ba%a3", "%b3%e0%b7%e5", "%cd%a8%c1%c9", "%ba%f4%c2%d7%b1%b4%b6%fb", "%b6%f5%b6%fb%b6%e0%cb%b9", "%b0%cd%d1%e5%c4%d7%b6%fb", "%d0%cb%b0%b2%c3%cb", "%ce%da%c0%bc%b2%ec%b2%bc", "%cd%bc%c0%ef%ba%d3", "%b2%a9%bf%cb%cd%bc", "%b9%d5%d7%d3%ba%fe",
            "%b0%cd%d2%f4%c3%ab%b5%c0", "%c4%c7%c8%ca%b1%a6%c1%a6%b8%f1", "%c2%fa%b6%bc%c0%ad", "%ba%a3%c1%a6%cb%d8", "%d6%ec%c8%d5%ba%cd", "%bc%aa%c0%bc%cc%ab", "%ce%fd%c1%d6%b9%f9%c0%d5%c3%cb", "%b1%a6%b9%fa%cd%bc",
            "%d2%f8%b4%a8", "%ca%af%d7%ec%c9%bd", "%b9%cc%d4%ad", "%ce%e2%d6%d2", "%d6%d0%ce%c0",
            "%ce%f7%c4%fe", "%ba%a3%b6%ab", "%b9%fb%c2%e5", "%d3%f1%ca%f7",
            "%bc%c3%c4%cf", "%c7%e0%b5%ba", "%d1%cc%cc%a8", "%cd%fe%ba%a3", "%ce%ab%b7%bb", "%d7%cd%b2%a9", "%d4%e6%d7%af", "%b6%ab%d3%aa", "%bc%c3%c4%fe", "%cc%a9%b0%b2", "%c8%d5%d5%d5", "%c0%b3%ce%df", "%b5%c2%d6%dd", "%c1%d9%d2%ca", "%c1%c4%b3%c7", "%b1%f5%d6%dd", "%ba%ca%d4%f3",
            "%ce%f7%b0%b2", "%d1%d3%b0%b2", "%cd%ad%b4%a8", "%b1%a6%bc%a6", "%ba%ba%d6%d0", "%ce%bc%c4%cf", "%d3%dc%c1%d6", "%b0%b2%bf%b5", "%c9%cc%c2%e5", "%cf%cc%d1%f4",
            "%cc%ab%d4%ad", "%b4%f3%cd%ac", "%d1%f4%c8%aa", "%b3%a4%d6%ce", "%bd%fa%b3%c7", "%cb%b7%d6%dd", "%d0%c3%d6%dd", "%c1%d9%b7%da", "%d4%cb%b3%c7",
            "%c9%cf%ba%a3", "%b3%e7%c3%f7", "%b1%a6%c9%bd", "%bd%f0%c9%bd", "%c7%e0%c6%d6", "%c4%cf%bb%e3", "%b7%ee%cf%cd", "%cb%c9%bd%ad",
            "%b3%c9%b6%bc", "%c3%e0%d1%f4", "%d7%d4%b9%b1", "%c5%ca%d6%a6%bb%a8", "%b5%c2%d1%f4", "%b9%e3%d4%aa", "%cb%ec%c4%fe", "%c0%d6%c9%bd", "%c4%cf%b3%e4", "%d2%cb%b1%f6", "%b9%e3%b0%b2", "%b4%ef%d6%dd", "%d1%c5%b0%b2", "%b0%cd%d6%d0", "%d7%ca%d1%f4", "%b0%a2%b0%d3", "%b8%ca%d7%ce", "%e3%f2%d6%dd", "%c3%bc%c9%bd",
            "%cc%ec%bd%f2", "%cc%c1%b9%c1", "%bc%bb%cf%d8", "%ba%ba%b9%c1", "%b4%f3%b8%db", "%b6%ab%c0%f6", "%bd%f2%c4%cf", "%b1%b1%b3%bd", "%ce%e4%c7%e5", "%b1%a6%db%e6", "%c4%fe%ba%d3", "%be%b2%ba%a3", "%ce%f7%c7%e0",
            "%c0%ad%c8%f8", "%c1%d6%d6%a5", "%c4%c7%c7%fa", "%b2%fd%b6%bc", "%d4%f3%b5%b1", "%c8%d5%bf%a6%d4%f2", "%ca%a8%c8%aa%ba%d3",
            "%ce%da%c2%b3%c4%be%c6%eb", "%cd%c2%c2%b3%b7%ac", "%d2%c1%c0%e7", "%bf%cb%c0%ad%c2%ea%d2%c0", "%ca%af%ba%d3%d7%d3", "%b9%fe%c3%dc", "%ba%cd%cc%ef", "%b0%a2%bf%cb%cb%d5", "%bf%a6%ca%b2", "%b2%fd%bc%aa", "%b0%a2%c0%d5%cc%a9", "%cb%fe%b3%c7", "%b0%a2%c0%ad%c9%bd%bf%da",
            "%c0%a5%c3%f7", "%b4%f3%c0%ed", "%c0%f6%bd%ad", "%ce%f7%cb%ab%b0%e6%c4%c9", "%c6%d5%b6%fd", "%d3%f1%cf%aa", "%b1%a3%c9%bd", "%c9%db%cd%a8", "%c1%d9%b2%d7", "%ba%ec%ba%d3", "%b3%fe%d0%db", "%b5%c2%ba%ea", "%ce%c4%c9%bd", "%c5%ad%bd%ad",
            "%ba%bc%d6%dd", "%c4%fe%b2%a8", "%ce%c2%d6%dd", "%bc%ce%d0%cb", "%ba%fe%d6%dd", "%c9%dc%d0%cb", "%d6%db%c9%bd", "%e1%e9%d6%dd", "%bd%f0%bb%aa", "%cc%a8%d6%dd", "%c0%f6%cb%ae",
            "%cf%e3%b8%db", "%b0%c4%c3%c5", "%cc%a8%b1%b1", "%b8%df%d0%db", "%d4%e6%d7%af"
        };
        /// <summary>
        /// 根据用户输入的城市名称返回他的URL编码
        /// </summary>
        /// <param name="city"></param>
        /// <returns></returns>
        public static string GetUrlEncoding(string city)
        {
            // The search is linear and reads indexes 0 through 418 of both arrays, because the
            // bound is the literal 419 and not either array's Length. Both arrays therefore need
            // at least 419 entries, or the loop throws IndexOutOfRangeException when it reaches an
            // index past the end. Any entry stored at index 419 or later is never compared, so a
            // name added there cannot be found. The loop also stops at the first match. If a name
            // appeared twice, only its earliest index would ever be returned.
            for (int i = 0; i < 419; i++)
            {
                // string.Equals is an exact ordinal comparison. It does no trimming, no case
                // folding and no Unicode normalization, so "北京" matches but "北京 " with a trailing
                // space or "北京市" with a suffix does not, and each falls through to "no". A null
                // city throws NullReferenceException here, because Equals is called on the
                // argument itself. An empty string matches no entry and so returns "no". The
                // method does not clean or check its input in any way.
                if (city.Equals(CityName[i]))
                {
                    // The returned value comes from the same index in UrlName, so correctness
                    // depends entirely on how the two arrays line up. For example, "北京" is
                    // CityName[0] and returns UrlName[0], "%b1%b1%be%a9". "合肥" is CityName[11],
                    // the first name after the eleven Beijing entries, and returns UrlName[11],
                    // "%ba%cf%b7%ca". Inserting or removing a name in one array without doing the
                    // same in the other shifts every pairing after that point, and wrong codes
                    // come back without any error.
                    return UrlName[i];
                }
            }
            // A miss is reported with the ordinary string "no" instead of null or an exception.
            // Callers therefore have to compare the result with "no" before they put it into a
            // URL, or that text will be sent as if it were an encoded city name. Because "no" is a
            // normal non-null string, checking the result for null will not catch a miss.
            return "no";
        }
    }
}
