namespace URLRewriter
{
	/// <summary>
	/// 版面别名的地址改写规则 (files/localfiles/RewriteRegular.config, 由版面的添加与修改页写入)
	/// </summary>
	public class RegularConfig
	{
		/// <summary>
		/// 版面改动后更新改写规则。论坛没有开启 URL 改写 (UtilityHandler.Rewrite 用原地址),
		/// 没有已载入的规则需要更新
		/// </summary>
		public static void UpdateRegular()
		{
		}
	}
}
