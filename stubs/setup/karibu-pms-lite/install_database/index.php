<?php
// Stand-in for the Karibu PMS Lite page that installs the app's database.
echo "Database installed";
