<?php
// Stand-in for the start page of the Karibu PMS Lite web app that ships beside the setup.
echo "Karibu PMS Lite";
